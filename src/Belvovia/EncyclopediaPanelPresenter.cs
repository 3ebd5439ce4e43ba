/*
 * Runs an encyclopedia side panel with two tabs: a grid of talent "cast" icons and a grid of
 * hidden items. InitAwake builds the shared disposables and the view and preloads both prefabs.
 * InitStart spawns one cast entry for each talent whose tier is within TalentTablePresenter's
 * maxTier, under the CastTier slot for that tier. As an FSM state, OnEnter binds the two tab
 * buttons into the disposables, slides the cast tab in and re-applies lock state to every spawned
 * entry; OnExit clears those bindings and closes the view. Switching tabs slides the chosen
 * RectTransform to x 0 and parks the others at x 829.
 */
using UnityEngine;
using Bedivere.FSM;
using UniRx;
using System;
using System.Collections.Generic;
using Bedivere.TransitionStrategy;
using DG.Tweening;
using MovementEffects;

namespace Belvovia {

    public class EncyclopediaPanelPresenter : SidePanelPresenter, IBFSMState,
    InitializerAwake,
    InitializerStart {
        public EncyclopediaPanelView view;
        public EncyclopediaCastProfileView profileView;

        public RectTransform encyclopediaCast;
        public GameObject EncylopediaCastView;

        public GameObject HiddenItemPrefab;
        public RectTransform HiddenItemView;

        public RectTransform hiddenItemProfileView;

        public RectTransform profileViewRect;

        /// <summary>
        /// Indexed directly by a talent's tier in InitStart, so every tier up to maxTier must be 0
        /// to 3 with a slot assigned here.
        /// </summary>
        public Transform[] CastTier = new Transform[4];
        public Transform SecretItemContent;

        public Material grayscaleMat;

        public TalentPersistence talentPersistence{
            get {
                return TalentPersistence.Instance;
            }
        }

        public void InitAwake (Action callback) {
            // Created here and not in OnEnter, so InitAwake must run before the first OnEnter adds
            // button subscriptions to it.
            this.disposables = new CompositeDisposable();
            this.InitializeView (this.view);

            ObjectPoolController.Preload (this.HiddenItemPrefab);
            ObjectPoolController.Preload (this.EncylopediaCastView);

            if (callback != null) callback ();
        }

        public void InitStart (Action callback) {

            // Talents above maxTier get no entry, and castList keeps the order of Database.Talents
            // among the rest.
            for (int i = 0; i < Database.Talents.Count; i++) {
                if (Database.Talents[i].tier <= TalentTablePresenter.Instance.maxTier) {
                    instantiateCast (this.CastTier[Database.Talents[i].tier], Database.Talents[i]);
                }
            }
            if (callback != null) callback ();
        }

        /// <summary>
        /// castList is filled only by instantiateCast and itemList only by instantiateHiddenItem;
        /// CheckCast, CheckHiddenItem and openHiddenItem walk these lists.
        /// </summary>
        public List<EncyclopediaCastView> castList = new List<EncyclopediaCastView> ();
        public List<SecretItemSideView> itemList = new List<SecretItemSideView> ();

        public void OnEnter (IBFSMState previous, object customData, TransitionCause cause, TransitionType type) {
            // Subscribed on every enter; because OnExit clears disposables, re-entering the state
            // does not stack duplicate click handlers.
            view.castButton.OnClickAsObservable ().Subscribe (_ => {
                this.Open ();
                this.view.GotoCast ();
                SoundEffect.Instance.PlaySound (ButtonClick);
            }).AddTo (disposables);

            view.hiddenItemButton.OnClickAsObservable().Subscribe (_ => {
                SoundEffect.Instance.PlaySound (ButtonClick);
                this.OpenHiddenItem();
                this.view.GotoHidden();
            }).AddTo(disposables);

            encyclopediaCast.anchoredPosition = new Vector2 (0, 0);
            Open ();
            OpenView<EncyclopediaPanelView> (view);
            encyclopediaCast.gameObject.SetActive (true);

            // Recomputes lock state from persistence so entries spawned earlier show unlocks made
            // since then.
            this.CheckCast();
            this.CheckHiddenItem();
        }

        public void OnExit (TransitionCause cause, TransitionType type) {
            EncyclopediaCastProfilePresenter.Instance.Close();
            disposables.Clear ();
            CloseView<EncyclopediaPanelView> (view);
        }

        public void Open () {
            Timing.RunCoroutine (open ());
        }

        public IEnumerator<float> open () {

            // The back button is hidden only when the cast tab was not already showing, e.g. when
            // coming from the hidden tab; it returns after 0.37 s.
            if (!encyclopediaCast.gameObject.activeInHierarchy) {
                this.view.previousBtn.gameObject.SetActive (false);
            }

            encyclopediaCast.DOAnchorPosX (0, 0.5f);
            // A duration of 0 snaps the hidden tab and profile off to x 829; the profile snap's
            // OnComplete then deactivates both profiles and the hidden tab.
            HiddenItemView.DOAnchorPosX (829, 0);
            profileViewRect.DOAnchorPosX (829, 0).OnComplete (() => {
                this.profileView.gameObject.SetActive (false);
                this.hiddenItemProfileView.gameObject.SetActive (false);
                this.HiddenItemView.gameObject.SetActive (false);
            });

            encyclopediaCast.gameObject.SetActive (true);

            yield return Timing.WaitForSeconds (0.37f);
            view.previousBtn.gameObject.SetActive (true);
        }

        public void OpenHiddenItem () {
            Timing.RunCoroutine (openHiddenItem ());
        }

        public IEnumerator<float> openHiddenItem () {

            // Each item view is opened here, since instantiateHiddenItem does not call Open on its
            // component.
            for (int i = 0; i < this.itemList.Count; i++) {
                this.itemList[i].Open();
            }

            this.profileView.Close();
            encyclopediaCast.gameObject.SetActive (false);

            if (!HiddenItemView.gameObject.activeInHierarchy)
                this.view.previousBtn.gameObject.SetActive (false);

            profileView.gameObject.SetActive (false);
            this.view.previousBtn.GetComponent<RectTransform> ().DOAnchorPosX (9, 0.5f);
            encyclopediaCast.DOAnchorPosX (829, 0);
            this.hiddenItemProfileView.gameObject.SetActive (false);
            HiddenItemView.DOAnchorPosX (0, 0.5f);
            hiddenItemProfileView.DOAnchorPosX (829, 0.5f);
            HiddenItemView.gameObject.SetActive (true);

            yield return Timing.WaitForSeconds (0.37f);
            this.view.previousBtn.gameObject.SetActive (true);
        }

        public void CheckCast () {
            for (int i = 0; i < this.castList.Count; i++) {
                // Every entry first drops to locked (grayscale, not interactable) unless its id is
                // "talent_000", which is always open. The inner loop then unlocks it on the first
                // saved talent with the same G2U_ID. Example: ids talent_000 and talent_005 with
                // only talent_005 saved leaves both in colour.
                this.castList[i].iconImage.interactable = this.castList[i].id == "talent_000";
                this.castList[i].IconSprite.material = this.castList[i].id == "talent_000" ? null : this.grayscaleMat;

                for (int j = 0; j < talentPersistence.savedOpenedTalent.Count; j++) {
                    if (talentPersistence.savedOpenedTalent[j].G2U_ID == this.castList[i].id) {
                        this.castList[i].IconSprite.material = null;
                        this.castList[i].iconImage.interactable = true;
                        break;
                    }
                }

            }
        }

        /// <summary>
        /// Each item is first covered and disabled, then uncovered if its id is in SecretItemSave.
        /// </summary>
        public void CheckHiddenItem () {
            for (int i = 0; i < this.itemList.Count; i++) {
                itemList[i].Cover.gameObject.SetActive(true);
                itemList[i].iconButton.interactable = false;
                if (SecretItemPersistence.Instance.SecretItemSave.Contains (this.itemList[i].id)) {
                    itemList[i].Cover.gameObject.SetActive(false);
                    itemList[i].iconButton.interactable = true;
                }
            }
        }

        /// <summary>
        /// Takes a pooled instance and parents it with worldPositionStays false so it keeps its
        /// local layout under the tier slot. It records the instance in castList, sets its id and
        /// loads its icon from "Icon/Talent/" plus the id.
        /// </summary>
        public void instantiateCast (Transform parent, TalentsModel model) {
            var view = ObjectPoolController.Instantiate (EncylopediaCastView);
            view.transform.SetParent (parent, false);
            var component = view.GetComponent<EncyclopediaCastView> ();
            this.castList.Add (component);
            component.id = model.G2U_ID;
            component.IconSprite.sprite = Utility.GetIcon ("Icon/Talent/" + model.G2U_ID);

            // Initial lock is decided by matching the model object itself, while CheckCast matches
            // by G2U_ID; both treat talent_000 as open.
            if (TalentPersistence.Instance.savedOpenedTalent.Contains(model) || model.G2U_ID == "talent_000"){
                component.IconSprite.material = null;
                component.iconImage.interactable = true;
            }
            else{
                component.IconSprite.material = grayscaleMat;
                component.iconImage.interactable = false;
            }

            component.Open();
        }

        public void instantiateHiddenItem (Transform parent, SecretMovieModel model) {
            var view = ObjectPoolController.Instantiate (HiddenItemPrefab);
            view.transform.SetParent (parent, false);
            var component = view.GetComponent<SecretItemSideView> ();
            this.itemList.Add (component);
            component.id = model.G2U_ID;
            // Icons come from "Icon/Secret Items/" plus the id; lock state is keyed by the id
            // string in SecretItemSave.
            component.Icon.sprite = Utility.GetIcon ("Icon/Secret Items/" + model.G2U_ID);

            if (SecretItemPersistence.Instance.SecretItemSave.Contains(model.G2U_ID)){
                component.Cover.gameObject.SetActive(false);
                component.iconButton.interactable = true;
            }
            else{
                component.Cover.gameObject.SetActive(true);
                component.iconButton.interactable = false;
            }
        }

        /// <summary>
        /// Cached lazily: FindObjectOfType runs on first access and again after the cached object
        /// is destroyed, since Unity's bool test on a destroyed object is false; it is null if none
        /// is in the scene.
        /// </summary>
        static EncyclopediaPanelPresenter instance;
        public static EncyclopediaPanelPresenter Instance {
            get {
                if (!instance) {
                    instance = FindObjectOfType<EncyclopediaPanelPresenter> ();
                }
                return instance;
            }
        }
    }
}
