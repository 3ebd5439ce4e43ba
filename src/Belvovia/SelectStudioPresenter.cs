/*
 * Builds and manages the three studios in the studio menu, and acts as an FSM state. InitStart
 * subscribes to the menu flag, sets up the view and the circle panel, and then calls Initialize.
 * Initialize pairs the item view, the effect view and the Studio component that share child index
 * 0, 1 or 2, and restores whether studios 2 and 3 are unlocked from saved flags. Clear is used on
 * prestige: it resets spots, progress count and studio states, deletes saved statuses, and
 * rebuilds the studios. In Clear, only the permanent unlock keys decide access, and the result is
 * written back to the plain keys that Initialize reads.
 */
using Bedivere.FSM;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Collections.Generic;

namespace Belvovia {
  public class SelectStudioPresenter : MonoBehaviour, IBFSMState, InitializerStart {

    private static SelectStudioPresenter instance;

    FSM FSM { get { return FSM.Instance; } }

    public bool FingerOfGold;
    public float goldChance;
    public PerkModel goldfingerPerk;

    [HideInInspector]
    public List<Studio> studios;
    public SelectStudioView view;
    public CircleView circleView;
    public Transform studioEffectViewCollection, StudioNotifCircle;

    public void InitStart (System.Action callback) {
      // TakeUntilDisable ends both subscriptions when this object is disabled. Opening the menu
      // raises the expand button to y 500 and closing it brings it back to 0.
      FSM.isMenuSection.TakeUntilDisable (gameObject).Where (x => x == true).Subscribe (_ => OpenMenu ());
      FSM.isMenuSection.TakeUntilDisable (gameObject).Where (x => !x).Subscribe (_ => CloseMenu ());

      studios = new List<Studio> ();

      view.Initialize ();
      circleView.Initialize();
      Initialize (callback);
    }

    Tween tween;
    void OpenMenu () {
      // Killing the running tween keeps an open move and a close move from running against each
      // other.
      if (tween != null)
        tween.Kill ();
      tween = circleView.expandButton.transform.DOLocalMoveY (500, .3f);
    }

    void CloseMenu () {
      if (tween != null)
        tween.Kill ();
      tween = circleView.expandButton.transform.DOLocalMoveY (0f, .3f);
    }

    public void CheckFingerofGold () {
      // Starts from no perk and then scans every saved perk. If several are FINISH_OF_GOLD type
      // perks, the last one found sets the chance.
      goldChance = 0f;
      FingerOfGold = false;
      for (int i = 0; i < PerkPersistence.SavedPerk.Count; i++) {
        if (PerkPersistence.SavedPerk[i].type == PerkType.FINGER_OF_GOLD) {
          goldfingerPerk = PerkPersistence.SavedPerk[i];
          FingerOfGold = true;
          goldChance = goldfingerPerk.chance;
        }
      }
    }

    public void Initialize (System.Action callback = null) {
      // clear
      studios.Clear ();

      // iterate
      for (int i = 0; i <= 2; i++) {
        StudioItemView studioView = view.itemViewList.GetChild (i).GetComponent<StudioItemView> ();
        StudioEffectView studioEffectView = studioEffectViewCollection.GetChild (i).GetComponent<StudioEffectView>();
        Studio studio = transform.GetChild (i).GetComponent<Studio> ().InitializeAndGet (studioView, studioEffectView, i);

        studios.Add (studio);
        view.AddView (studioView, studio);
      }

      // security for unlock studio
      var key = "studio/unlockStudio2";
      if (Persistence.Exists (key)) {
        // Studio 2 opens when its saved flag is true or when it has a tutorial bonus. Otherwise it
        // waits in LOCKED_ADS.
        if (Utility.ObjectConversion<bool> (Persistence.LoadObject (key)) || studios[1].tutorialBonus > 0) {
          StudioPresenter.Instance.OpenGate (1);
        } else {
          studios[1].status.Value = StudioStatus.LOCKED_ADS;
        }
      } else if (studios[1].tutorialBonus > 0) {
        StudioPresenter.Instance.OpenGate (1);
      } else {
        studios[1].status.Value = StudioStatus.LOCKED_ADS;
      }

      // Studio 2's unlock price is the coin price of the first database studio entry. Studio 3
      // uses the gem price of the second entry.
      studios[1].view.unlockStudioCost.text = Utility.ToAbbreviation (Database.Studio[0].coinPrice);

      var key23 = "studio/unlockStudio3";
      // Studio 3 has no tutorial exception: only a saved true flag opens it.
      if (Persistence.Exists (key23)) {
        if (Utility.ObjectConversion<bool> (Persistence.LoadObject (key23))) {
          StudioPresenter.Instance.OpenGate (2);
        } else {
          studios[2].status.Value = StudioStatus.LOCKED_ADS;
        }
      } else {
        studios[2].status.Value = StudioStatus.LOCKED_ADS;
      }

      studios[2].view.unlockStudioCost.text = Utility.ToAbbreviation (Database.Studio[1].gemPrice);

      // open view
      view.Open ();

      // show gameobject
      for (int i = 0; i < studios.Count; i++) {
        studios[i].Open ();
      }

      // The callback runs only after all views and studios have been opened.
      if (callback != null) {
        callback.Invoke ();
      }
    }

    public void Clear () {

      // clear
      for (int i = 0; i < StudioPresenter.Instance.spots.Length; i++) {
        // Empties every spot before the studios are reset.
        StudioPresenter.Instance.spots[i].character = null;
      }

      StudioPresenter.Instance.ProgressCount.Value = 0;

      // communication studio
      for (int i = 0; i <= 2; i++) {
        // Disposes each studio's subscriptions before its status is set to START, so the reset
        // does not trigger the old handlers.
        studios[i].clearDisposable ();
        studios[i].status.Value = StudioStatus.START;

        // clear save
        var statusKey = "studio/" + i + "/status";
        if (Persistence.Exists (statusKey)) {
          Persistence.Delete (statusKey);
        }
      }

      // clear
      studios.Clear ();

      for (int i = 0; i <= 2; i++) {
        StudioItemView studioView = view.itemViewList.GetChild (i).GetComponent<StudioItemView> ();
        StudioEffectView studioEffectView = studioEffectViewCollection.GetChild (i).GetComponent<StudioEffectView>();
        Studio studio = transform.GetChild (i).GetComponent<Studio> ().InitializeAndGet (studioView, studioEffectView, i);

        studios.Add (studio);
        view.AddView (studioView, studio);
      }

      // check iap (generic code, need if in the future we need unlock studio with real money)
      var key = "studio/unlockStudio2permanent";
      var v = "studio/unlockStudio2";
      // A permanent key opens the studio and saves true. Without it the gate is closed, the status
      // goes to LOCKED_ADS and false is saved. The studio 3 branch below does the same.
      if (Persistence.Exists (key)) {
        StudioPresenter.Instance.OpenGate (1);
        Persistence.SaveToString<bool> (true, v);
      } else {
        studios[1].status.Value = StudioStatus.LOCKED_ADS;
        StudioPresenter.Instance.CloseGate (1);
        Persistence.SaveToString<bool> (false, v);
      }

      studios[1].view.unlockStudioCost.text = Utility.ToAbbreviation (Database.Studio[0].coinPrice);

      var key23 = "studio/unlockStudio3permanent";
      var v23 = "studio/unlockStudio3";
      if (Persistence.Exists (key23)) {
        StudioPresenter.Instance.OpenGate (2);
        Persistence.SaveToString<bool> (true, v23);
      } else {
        studios[2].status.Value = StudioStatus.LOCKED_ADS;
        StudioPresenter.Instance.CloseGate (2);
        Persistence.SaveToString<bool> (false, v23);
      }

      studios[2].view.unlockStudioCost.text = Utility.ToAbbreviation (Database.Studio[1].gemPrice);

      this.view.Open ();

      // show gameobject
      for (int i = 0; i < studios.Count; i++) {
        studios[i].Open ();
      }
    }

    public void OnEnter (IBFSMState previous, object customData, TransitionCause cause, TransitionType type) {
      // Only direct transitions reopen the view and every studio.
      if (type == TransitionType.Direct) {
        view.Open ();
        for (int i = 0; i < studios.Count; i++) {
          studios[i].Open ();
        }
      }
    }

    public void OnExit (TransitionCause cause, TransitionType type) {
      if (type == TransitionType.Direct) {
        // Pushing another state hides the view and popping shows it. The studios are closed in
        // both cases.
        if (cause == TransitionCause.Push) {
          view.Close ();
        } else if (cause == TransitionCause.Pop) {
          view.Open ();
        }

        for (int i = 0; i < studios.Count; i++) {
          studios[i].Close ();
        }
      }
    }

    public void OpenStudio2 () {
      var key = "studio/unlockStudio2";
      StudioPresenter.Instance.OpenGate (1);
      // Only a studio waiting in LOCKED_ADS moves to START. Any other status is kept as it is.
      if (studios[1].status.Value == StudioStatus.LOCKED_ADS)
        studios[1].status.Value = StudioStatus.START;
    }

    public void OpenStudio3 () {
      var key = "studio/unlockStudio3";
      StudioPresenter.Instance.OpenGate (2);
      if (studios[2].status.Value == StudioStatus.LOCKED_ADS)
        studios[2].status.Value = StudioStatus.START;
    }

    public static SelectStudioPresenter Instance {
      get {
        // Looks up the scene object on first use and caches it. Unity's null check also treats a
        // destroyed instance as missing, so it is looked up again.
        if (!instance) {
          instance = FindObjectOfType<SelectStudioPresenter> ();
        }
        return instance;
      }
    }
  }
}
