/*
 * Runs the studio-selection submenu. It sets the localized title, adds each studio item under the
 * list container, and opens and closes every item along with the menu.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine.UI;

namespace Belvovia {
  public class SelectStudioView : SubMenuView {
    public Transform itemViewList;
    public List<StudioItemView> views = new List<StudioItemView> ();
    public Text TitleText;
    public override void Initialize () {
      // Unlike Open and Close, this does not call the base implementation.
      gameObject.SetActive (true);
      TitleText.text = LocalizationManager.GetTermTranslation ("UI/MENU_STUDIO_TITLE");
    }

    public override void Open () {
      base.Open ();
      for (int i = 0; i < views.Count; i++) {
        views[i].Open ();
      }
    }

    public void WriteFeature () {
      for (int i = 0; i < views.Count; i++) {
        // Asks each studio item to refresh its featuring length.
        views[i].WriteFeaturingLength ();
      }
    }

    public override void Close () {
      base.Close ();
      // close
      for (int i = 0; i < views.Count; i++) {
        views[i].Close ();
      }
    }

    public void AddView (StudioItemView view, Studio studio) {
      views.Add (view);
      // Uses SetParent's default, which keeps the item's world position rather than its local
      // layout values.
      view.transform.SetParent (itemViewList);
      view.studio = studio;
    }
  }
}
