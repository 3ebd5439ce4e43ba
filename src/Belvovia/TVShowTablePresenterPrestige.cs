/*
 * On prestige, destroys every show object and its row, empties both the presenter's show list and
 * the view's row list, then calls the presenter's Clear to delete saved show progress and rebuild.
 */
using UnityEngine;

namespace Belvovia
{
	public class TVShowTablePresenterPrestige : PrestigeSystem {
		TVShowTablePresenter tvShowTablePresenter{
			get{ return FindObjectOfType<TVShowTablePresenter>(); }
		}
		protected override void Prestige_onPrestige ()
		{
			for (var i = 0; i < tvShowTablePresenter.shows.Count; i++) {
				Show show = tvShowTablePresenter.shows [i];
				Destroy (show.GetItemView.gameObject);
				Destroy (show.gameObject);
			}
			tvShowTablePresenter.shows.Clear ();
			tvShowTablePresenter.view.views.Clear ();
			tvShowTablePresenter.Clear ();
		}
	}
}
