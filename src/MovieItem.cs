/*
 * Fills one VHS card from a movie and its unlock record: poster from a paged atlas, title, unlock
 * date, and a new icon with a matching background.
 */
using UnityEngine;
using Newtonsoft.Json;

public class MovieItem : MonoBehaviour {

	public UISprite poster;
	public UILabel title;
	public UILabel unlockDate;
	public UISprite newIcon;
	public UISprite background;


	
	public void setData(ZombieAlarm.Movie movie, ZombieAlarm.Unlock unlock)
	{
		//---------------------------------------------------------------
		int mIndex = unlock.index;
		//skip trailer
		if(mIndex >= 7){
			// Unlock indexes 7 and above move up by one, so unlock 7 uses poster MOV_009.
			mIndex++;
		}
		poster.atlas = getAtlas(mIndex);
		poster.spriteName = getSpriteName(mIndex);
		//---------------------------------------------------------------

		title.text = movie.title.dialog;
		unlockDate.text = unlock.date;
		if(unlock.isNew){
			newIcon.gameObject.SetActive(true);
			background.spriteName = "box_new_vhs";
		}else{
			newIcon.gameObject.SetActive(false);
			background.spriteName = "box_clock";
		}
	}


	public static UIAtlas getAtlas(int index){
		// Each atlas holds 24 posters, so index 30 loads MoviePosters1.
		int atlasNumber = index / 24; 
		return Resources.Load(string.Format("Atlases/MoviePosters/MoviePosters{0}", atlasNumber), typeof(UIAtlas)) as UIAtlas;
	}

	public static string getSpriteName(int index){
		// Sprite names are one-based and three digits, so index 0 gives MOV_001.
		return string.Format("MOV_{0:D3}", index+1);
	}
	
}
