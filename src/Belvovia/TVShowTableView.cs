/*
 * Holds the show rows. AddView parents each row under itemViewList and assigns its show. Open
 * shows the list and reopens every row only when UnlockPersistence reports the TV show feature
 * unlocked; otherwise the list stays hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

namespace Belvovia 
{
	public class TVShowTableView : SubMenuView 
	{
		public Transform itemViewList;
		public GameObject tvShowList;
		public GameObject tvShowLocked;
		public Text TitleText;

		public List<ShowItemView> views = new List<ShowItemView>();
		int minimumUnlockTVShow;
		public override void Initialize ()
		{
			gameObject.SetActive(true);

			// Looks up the director level whose unlocks entry is "TV Show". If no entry matches,
			// Array.Find returns null and reading .level throws.
			minimumUnlockTVShow = Array.Find (Database.DirectorLevel.ToArray (), l => l.unlocks == "TV Show").level;
		}

		public override void Open ()
		{
			base.Open ();
			TitleText.text = LocalizationManager.GetTermTranslation ("UI/MENU_TVSHOW_TITLE");
			UnlockPersistence.Instance.LoadTVShow ();
			if (UnlockPersistence.TVShow) {
				tvShowList.SetActive (true);
				for (var i = 0; i < views.Count; i++) {
					views [i].Open ();
				}
			} else {
				tvShowList.SetActive (false);
			}
		}

		public override void Close ()
		{
			base.Close ();
			for (var i = 0; i < views.Count; i++) {
				views [i].Close ();
			}
		}
		
		public void AddView(ShowItemView view, Show show)
		{
			views.Add(view);
			// Passing false keeps the row's local layout values instead of preserving its world
			// position under the new parent.
			view.transform.SetParent(itemViewList, false);
			view.show = show;
		}
	}

}
