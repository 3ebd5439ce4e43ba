/*
 * Runs the genre-selection submenu for the chosen studio. Open fills in the localized titles and
 * opens every genre item. If some genres are still locked, it shows a hint with the director level
 * that unlocks the next genre. AddView registers each genre item and places it under the list
 * container.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia {
  public class SelectGenreView : SubMenuView {
    public Transform itemViewList;
    public List<GenreItemView> views = new List<GenreItemView> ();
    public Text genreLockedTitle, titleText;
    public Transform genreUnlocked;
    public Text genreUnlockedTxt, titleStudio;
    public Button previousBtn;

    GenrePersistence genrePersistence {
      get {
        return GenrePersistence.Instance;
      }
    }

    public override void Initialize () {
      base.Initialize ();
    }

    public override void Open () {
      // Without a chosen studio the menu and its items stay closed. Only the two static titles are
      // localized.
      if (StudioPresenter.Instance.studioChosen != null) {
        base.Open ();
        // studioNumber starts at 0, so the first studio is shown as 1.
        titleStudio.text = string.Format (LocalizationManager.GetTermTranslation ("UI/MENU_STUDIO_GENRE_TITLESTUDIO"), (StudioPresenter.Instance.studioChosen.studioNumber + 1).ToString ());
        OpenItemView ();
      }
      genreLockedTitle.text = LocalizationManager.GetTermTranslation ("UI/MENU_STUDIO_GENRE_LOCKED_GENRETITLE");
      titleText.text = LocalizationManager.GetTermTranslation ("UI/MENU_STUDIO_GENRE_TITLEGENRE");
    }

    public void OpenItemView () {
      // open
      for (int i = 0; i < views.Count; i++) {
        views[i].Open ();
      }

      // opened all
      if (views.Count == Database.Genre.Count) {
        genreUnlocked.gameObject.SetActive (false);
      }
      // show hint 
      else {
        genreUnlocked.gameObject.SetActive (true);
        // Moves the hint to the end of the list so it appears after the genre items.
        genreUnlocked.SetAsLastSibling ();
        // The next locked genre is taken as the one whose index equals the number of opened
        // genres. For example, with 2 opened, Database.Genre[2] is chosen.
        var genre = Database.Genre[genrePersistence.savedOpenedGenre.Count].genreName;
        // Shows the level of the first director level whose unlock list contains that genre.
        genreUnlockedTxt.text = System.Array.Find (Database.DirectorLevel.ToArray (), (w) => w.unlocks.Contains (genre)).level.ToString ();
      }
    }

    public override void Close () {
      base.Close ();
      // close
      for (int i = 0; i < views.Count; i++) {
        views[i].Close ();
      }
    }

    public void AddView (GenreItemView view, Genre genre) {
      views.Add (view);
      // Passing false keeps the item's local layout values instead of its world position.
      view.transform.SetParent (itemViewList, false);
      view.genre = genre;
    }
  }
}
