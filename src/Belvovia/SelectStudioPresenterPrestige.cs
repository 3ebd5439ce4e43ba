/*
 * On prestige, resets the movie count and rebuilds the studio menu from scratch.
 */
using UnityEngine;

namespace Belvovia {
  public class SelectStudioPresenterPrestige : PrestigeSystem {
    SelectStudioPresenter selectStudioPresenter {
      get {
        return FindObjectOfType<SelectStudioPresenter> ();
      }
    }

    protected override void Prestige_onPrestige () {
      StudioPersistence.Instance.movieCount = 0;
      // Clear adds the three studio views again, so emptying the list first prevents duplicate
      // entries.
      selectStudioPresenter.view.views.Clear ();
      selectStudioPresenter.Clear ();
    }
  }
}
