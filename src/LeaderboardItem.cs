/*
 * Renders one leaderboard row. Awake finds the child labels and sprites by name and resets the row
 * to a normal, non-empty look, so setIsMyRecord, setIsMyEmptyRecord and setData must come after
 * Awake. setIsMyEmptyRecord swaps every data field for a single empty label. setData shows a medal
 * sprite for the top three ranks and the plain number for the rest.
 */
using UnityEngine;
using Newtonsoft.Json;

public class LeaderboardItem : MonoBehaviour {
	private UILabel dayLabel;
	private UILabel nameLabel;
	private UILabel rankLabel;
	private UILabel scoreLabel;
	private UILabel emptyLabel;
	private UISprite flagSprite;
	private UISprite rankSprite;

	void Awake()
	{
		dayLabel = transform.Search("DayLabel").GetComponent<UILabel>();
		nameLabel = transform.Search("NameLabel").GetComponent<UILabel>();
		rankLabel = transform.Search("RankLabel").GetComponent<UILabel>();
		scoreLabel = transform.Search("ScoreLabel").GetComponent<UILabel>();
		emptyLabel = transform.Search("EmptyLabel").GetComponent<UILabel>();
		flagSprite = transform.Search("FlagSprite").GetComponent<UISprite>();
		rankSprite = transform.Search("RankSprite").GetComponent<UISprite>();

		// Default look: plain background and all data fields visible.
		setIsMyRecord(false);
		setIsMyEmptyRecord(false);
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	//is my record
	public void setIsMyRecord(bool isMyRecord)
	{
		// The background is looked up on every call rather than cached.
		UISprite background = transform.Search("Background").GetComponent<UISprite>();
		if(isMyRecord)
		{
			background.spriteName = "box_me";
		}
		else
		{
			background.spriteName = "box_small";
		}
	}

	//is my empty record
	public void setIsMyEmptyRecord(bool isEmpty)
	{
		if(isEmpty)
		{
			dayLabel.gameObject.SetActive(false);
			nameLabel.gameObject.SetActive(false);
			rankLabel.gameObject.SetActive(false);
			scoreLabel.gameObject.SetActive(false);
			flagSprite.gameObject.SetActive(false);
			rankSprite.gameObject.SetActive(false);

			emptyLabel.gameObject.SetActive(true);
		}
		else
		{
			dayLabel.gameObject.SetActive(true);
			nameLabel.gameObject.SetActive(true);
			rankLabel.gameObject.SetActive(true);
			scoreLabel.gameObject.SetActive(true);
			flagSprite.gameObject.SetActive(true);
			rankSprite.gameObject.SetActive(true);
			
			emptyLabel.gameObject.SetActive(false);
		}
	}
	
	//data
	public void setData(int rank, string countryCode, string name, int survivalDay, int survivalSecond, int score)
	{
		// Any rank at or below 3 hides the number; ranks 1 to 3 pick a medal, and a rank below 1
		// keeps whatever sprite name was set before.
		if(rank <= 3)
		{
			rankLabel.gameObject.SetActive(false);
			rankSprite.gameObject.SetActive(true);
			
			if(rank == 1)
			{
				rankSprite.spriteName = "icon_1st";
			}
			else if(rank == 2)
			{
				rankSprite.spriteName = "icon_2nd";
			}
			else if(rank == 3)
			{
				rankSprite.spriteName = "icon_3rd";
			}
		}
		else 
		{
			rankLabel.gameObject.SetActive(true);
			rankSprite.gameObject.SetActive(false);
		}


		// The rank text is written even when the sprite hides it.
		rankLabel.text = string.Format ("{0}", rank);
		nameLabel.text = name;
		dayLabel.text = string.Format("{0}", survivalDay);
		scoreLabel.text = string.Format ("{0}", score);

		// When the country code is unknown the flag keeps its previous sprite.
		ZombieAlarm.CountryFlag countryFlag = GM.Instance.getCountryFlag(countryCode);
		if(countryFlag != null)
		{
			flagSprite.spriteName = countryFlag.spriteName;
		}
	}
	
	//passed seconds
	string getTimeLabelText(int passedSeconds)
	{
		// Splits seconds into unpadded parts: 45 gives "45s", 125 gives "2:5", and 3725 gives
		// "1:2:5".
		int h = 0;
		int m = 0;
		int s = 0;
		string text = string.Empty;
		
		if(passedSeconds >= 3600)
		{
			h = passedSeconds / 3600;
		}
		passedSeconds %= 3600;
		
		if(passedSeconds >= 60)
		{
			m = passedSeconds / 60;
		}
		passedSeconds %= 60;
		
		s = passedSeconds;
		
		if(h == 0 && m == 0)
		{
			text = string.Format ("{0}s", s);
		}
		else if(h == 0)
		{
			text = string.Format ("{0}:{1}", m, s);
		}
		else
		{
			text = string.Format ("{0}:{1}:{2}", h, m, s);
		}

		return text;
	}

	
}
