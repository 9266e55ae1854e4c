/*
 * Fills the movie (VHS) screens from the shared GM state, picking its work in Start from the
 * loaded scene name. VhsList shows unlocked/total counts, and addMovies builds one list item per
 * unlocked movie. VhsDescription fills the labels and poster for one movie. The PlayerPrefs key
 * "selectedMovieObjectName" carries the choice between scenes: it first holds a list item's object
 * name, saveSelectedMovieIndex cuts it down to the two-digit movie index after '@', and both
 * ifSelectedMovieUnlockedThenDispatch and the VhsDescription branch parse that shortened value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ZombieAlarm;


	public class MovieSetting : MonoBehaviour {
		
		public UILabel vhsCount;
		public UILabel title;
		public UILabel detailTitle;
		public UILabel director;
		public UILabel actor;
		public UILabel description;
		public UISprite poster;
		
		public UIGrid grid;
		public UILabel movieNothing;
		
		private Movie selectedMovie;


		private GM G;
		void Start ()
		{
			G = GM.Instance;
			string sceneName = Application.loadedLevelName;

			if (sceneName.Equals("VhsList"))
			{
				vhsCount.text = string.Format("{0}/{1}", G.saveData.unlockedMovies.Count, G.gameData.movies.Count);
			}
			else if (sceneName.Equals("VhsDescription"))
			{
				// Reads the first two characters as the movie index, so the stored value must
				// already be the "D2" index saved by saveSelectedMovieIndex, e.g. "05" gives movie
				// 5.
				int movieIndex = int.Parse(PlayerPrefs.GetString("selectedMovieObjectName").Substring(0, 2));
				selectedMovie = G.gameData.movies[movieIndex];
				title.text = selectedMovie.title.dialog;
				detailTitle.text = selectedMovie.title.dialog;
				director.text = selectedMovie.director.dialog;
				actor.text = selectedMovie.actor.dialog;
				description.text = selectedMovie.description.dialog;
				
				// The poster lookup index skips one slot from 7 upward: movie 6 uses poster 6, but
				// movie 7 uses poster 8, so poster 7 is never asked for here.
				if (movieIndex >= 7)
					movieIndex++;
				poster.atlas = MovieItem.getAtlas(movieIndex);
				poster.spriteName = MovieItem.getSpriteName(movieIndex);
				
			}
		}



		
		private void saveSelectedMovieIndex()
		{
			//saves actual index
			string movieIndex = PlayerPrefs.GetString("selectedMovieObjectName").Split(new char[] {'@'})[1];

			PlayerPrefs.SetString("selectedMovieObjectName", movieIndex);
			
		}
		
		private void addMovies()
		{
			GM.DebugLog("unlocked movie count: " + G.saveData.unlockedMovies.Count);
			if (movieNothing != null)
			{
				if (G.saveData.unlockedMovies.Count == 0)
				{
					movieNothing.gameObject.SetActive(true);
					return;
				}
				else
				{
					movieNothing.gameObject.SetActive(false);
				}
			}
				
			// Works on a reversed copy so the saved list's order is left untouched while items are
			// shown last-unlocked first.
			List<Unlock> copied = G.saveData.unlockedMovies.GetRange(0, G.saveData.unlockedMovies.Count);
			copied.Reverse();
			for (int i = 0; i < G.saveData.unlockedMovies.Count; i++)
			{
				Unlock unlock = copied[i];
				GM.DebugLog(unlock.index.ToString());
				Movie movie = G.gameData.movies[unlock.index];
				GameObject g = (GameObject)Instantiate(Resources.Load("Prefabs/MovieList/MovieContent"));
				MovieItem item = g.GetComponent<MovieItem>();
				item.setData(movie, unlock);
				// Encodes list position and movie index in the name, e.g. i=0 and index 5 gives
				// "00_MovieContent(Clone)@05", which saveSelectedMovieIndex later splits on '@'.
				g.name = i.ToString("D2") + "_" + g.name + "@" + unlock.index.ToString("D2");
				g.transform.parent = grid.transform;
				g.transform.localScale = new Vector3(1f, 1f, 0);
			}

			// Turns off the grid's own sorting so Reposition keeps the order the items were added
			// in.
			grid.sorted = false;
			grid.Reposition();
		}
		
		private void ifSelectedMovieUnlockedThenDispatch()
		{
			// int.Parse throws on the full object name, so saveSelectedMovieIndex must run before
			// this.
			int index = int.Parse(PlayerPrefs.GetString("selectedMovieObjectName"));
			GM.DebugLog("index: " + index);
			
			// A null result means the movie is not unlocked, and then nothing happens.
			Unlock unlock = G.getMovieUnlockInfo(index);
			
			if (unlock != null)
			{
				// Clears the new flag and saves before the scene change, so the change is stored
				// before this object goes away.
				unlock.isNew = false;
				GM.Instance.save();
				G.loadScene("VhsDescription", false, true);
			}
			
		}
		
		

		private void playYoutube()
		{
			string url = selectedMovie.url.dialog;
            GM.DebugLog(string.Format("url: {0}", url));
			AndroidManager.getInstance().callJavaMethod("playYoutube", url);
		}

		private void goToVhsList()
		{
			G.loadScene("VhsList", false, true);
		}
	}
