/*
 * Fills one story list entry. Awake looks up the child labels and sprites by name, so setData must
 * be called after Awake. setData writes the chapter and title text and the unlock date, and shows
 * or hides the new mark.
 */
using UnityEngine;

public class StoryItem : MonoBehaviour {

	private UILabel chapter;
	private UILabel title;
	private UILabel acquireDate;
	private UISprite storyImage;
	private UISprite newMark;
	
	void Awake()
	{
		chapter = TransformEx.Search(transform, "Chapter").GetComponent<UILabel>();
		title = TransformEx.Search(transform, "Title").GetComponent<UILabel>();
		acquireDate = TransformEx.Search(transform, "AcquireDate").GetComponent<UILabel>();
		storyImage = TransformEx.Search(transform, "StoryImage").GetComponent<UISprite>();
		newMark = TransformEx.Search(transform, "NewMark").GetComponent<UISprite>();
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void setData(ZombieAlarm.Story story, ZombieAlarm.Unlock unlock)
	{
		chapter.text = story.chapter.dialog;
		title.text = story.title.dialog;
		acquireDate.text = unlock.date;
		
		// Every entry gets this same sprite name, whatever the story.
		storyImage.spriteName = "d_list_story_0000";
		
		if(unlock.isNew)
			newMark.gameObject.SetActive(true);
		else
			newMark.gameObject.SetActive(false);
	}
}
