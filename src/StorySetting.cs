/*
 * Builds the story list in a scroll view. Start shows the unlocked and total story counts when
 * those labels are assigned, then addStories instantiates StoryItem prefabs as children of the
 * UIGrid on this object.
 */
using UnityEngine;

public class StorySetting : MonoBehaviour {
	
	private const float cellHeight = 200;
	private const float cellInterval = 20;
	
	private UIGrid grid;
	private UIPanel panel;
	
	public UILabel unlockedStoriesCount;
	public UILabel totalStoriesCount;
	
	private GM G;

	// Use this for initialization
	void Start () {
		G = GM.Instance;
		
		grid = GetComponent<UIGrid>();
		panel = GameObject.Find("ScrollView").GetComponent<UIPanel>();
		
		if(unlockedStoriesCount != null)
			unlockedStoriesCount.text = G.saveData.unlockedMovies.Count.ToString();
		
		if(totalStoriesCount != null)
			totalStoriesCount.text = G.gameData.stories.Count.ToString();
		
		addStories();
	}
	
	private void addStories()
	{
		if(grid)
		{
			// Builds five entries from fixed title and chapter text and a fixed date, each marked
			// new.
			for(int i=0; i<5; i++)
			{
				ZombieAlarm.Story story = new ZombieAlarm.Story();
				story.title = new ZombieAlarm.LocalizeString();
				story.chapter = new ZombieAlarm.LocalizeString();
				story.title.kr = "테스트";
				story.chapter.kr = "테스트챕터";
				
				ZombieAlarm.Unlock unlock = new ZombieAlarm.Unlock();
				unlock.date = "2013/9/9";
				unlock.index = i;
				unlock.isNew = true;
				
				GameObject storyItemObj = (GameObject)Instantiate(Resources.Load("Prefabs/Story/StoryItem"));
				StoryItem storyItem = storyItemObj.GetComponent<StoryItem>();
				// setData runs before the entry is parented, which is valid because Awake has
				// already run during Instantiate.
				storyItem.setData(story, unlock);
				
				storyItemObj.transform.parent = grid.gameObject.transform;
				storyItemObj.transform.localScale = new Vector3(1, 1, 1);
				// Offsets each row by 220 units, e.g. i = 2 gives y -440. grid.Reposition then
				// lays the children out by the grid's own settings, and panel.Refresh updates the
				// scroll view.
				storyItemObj.transform.localPosition = new Vector3(0, -(i*(cellHeight+cellInterval)) , 0);
			}
			
			grid.Reposition();
			panel.Refresh();
		}
	}
}
