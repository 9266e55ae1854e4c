/*
 * Shows the background: Start loads the GameBackground prefab from Resources and finds its center,
 * top and bottom sprites, filter and UI camera. setBackgroundName sets the sprites, then calls
 * isInGame to show or hide the filter and camera. It must run after Start has built the prefab.
 */
using UnityEngine;

public class MainBackgroundLoader : MonoBehaviour {
	
	private GameObject backgroundItem;
	
	private tk2dSprite centerBackgroundSprite;
	private tk2dSlicedSprite topBackgroundSprite;
	private tk2dSlicedSprite bottomBackgroundSprite;
	private tk2dSprite filterSprite;
	private tk2dCamera cameraForUIScene;

	string currentCollectionName;
	string currentBackgroundName;
	
	void Awake()
	{
	}
	
	// Use this for initialization
	void Start () 
	{
		string path = "Prefabs/GameBackground/" + "GameBackground";
		backgroundItem = Instantiate(Resources.Load(path), new Vector3(0,0,0), Quaternion.identity) as GameObject;
		
		centerBackgroundSprite = backgroundItem.transform.Search("CenterBackground").GetComponent<tk2dSprite>();
		topBackgroundSprite = backgroundItem.transform.Search("TopBackground").GetComponent<tk2dSlicedSprite>();
		bottomBackgroundSprite = backgroundItem.transform.Search("BottomBackground").GetComponent<tk2dSlicedSprite>();
		filterSprite = backgroundItem.transform.Search("Filter").GetComponent<tk2dSprite>();
		cameraForUIScene = backgroundItem.transform.Search("tk2dCameraForUIScene").GetComponent<tk2dCamera>();
	}

	public void setBackgroundName(string backgroundName, bool inGame = true)
	{
		// The name must parse as an integer and is only used to choose the collection path.
		int index = int.Parse(backgroundName);
		string collectionName = "Sprite Collection Data/backgroundSC";
		if(index > 2)
		{
			collectionName = "Sprite Collection Data/backgroundSC";
		}
		// The first call, with no collection recorded, or a new collection path loads the
		// collection from Resources; otherwise only a changed name swaps sprites inside the
		// current collection.
		if(currentCollectionName == null || currentCollectionName != collectionName)
		{
			tk2dSpriteCollectionData collection = Resources.Load(collectionName, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
			// Sprite names pad the name with a leading 0, so "3" gives bg_03background, bg_03top
			// and bg_03bottom.
			centerBackgroundSprite.SetSprite(collection, string.Format("bg_0{0}background", backgroundName));
			topBackgroundSprite.SetSprite(collection, string.Format("bg_0{0}top", backgroundName));
			bottomBackgroundSprite.SetSprite(collection, string.Format("bg_0{0}bottom", backgroundName));
		}
		else if(currentBackgroundName == null || currentBackgroundName != backgroundName)
		{
			centerBackgroundSprite.SetSprite(string.Format("bg_0{0}background", backgroundName));
			topBackgroundSprite.SetSprite(string.Format("bg_0{0}top", backgroundName));
			bottomBackgroundSprite.SetSprite(string.Format("bg_0{0}bottom", backgroundName));
		}

		// Recorded after switching, so a repeat call with the same name leaves the sprites alone.
		currentCollectionName = collectionName;
		currentBackgroundName = backgroundName;

		isInGame(inGame);

		// The background prefab is made active on the first successful call.
		if(!backgroundItem.activeSelf)
		{
			backgroundItem.SetActive(true);
		}
	}

	public void isInGame(bool isInGame)
	{
		// In game the filter and UI camera are hidden; outside the game both show.
		if(isInGame)
		{
			filterSprite.gameObject.SetActive(false);
			cameraForUIScene.gameObject.SetActive(false);
		}
		else
		{
			filterSprite.gameObject.SetActive(true);
			cameraForUIScene.gameObject.SetActive(true);
		}
	}

	void Update () 
	{
		
	}
	
}
