/*
 * One selectable talent entry in the cast picker. Open checks whether the talent can be cast,
 * meaning it is hired and has no studio, and shows either the selectable layout or the in-use
 * layout on its CastItemView. For a selectable talent it also wires the choose button and the
 * isChecked property to the view. A click adds the talent to StudioPresenter.castChosen or removes
 * it, within the SelectCastPresenter.maxCastChosen cap, updates the tutorial hand hints, and asks
 * SelectCastPresenter to redraw the counter and every entry's order number. Initialize must run
 * before Open.
 */
using System.Collections.Generic;
using UnityEngine;

using UniRx;

namespace Belvovia
{
    public class Cast : MonoBehaviour
    {
        public Talent talent;

        [HideInInspector]
        public BoolReactiveProperty isChecked = new BoolReactiveProperty(false);

        CastItemView view;

        /// <summary>
        /// Created on each enable and disposed on disable; Close only clears it, so the same
        /// container can hold the subscriptions of the next Open.
        /// </summary>
        CompositeDisposable disposables;

        StudioPresenter studioPresenter
        {
            get { return StudioPresenter.Instance; }
        }
        #region Initializer
        void OnEnable()
        {
            disposables = new CompositeDisposable();
        }
        void OnDisable()
        {
            if (!disposables.IsDisposed)
            {
                disposables.Dispose();
            }
        }
        #endregion

        #region Open/Close
        public void Initialize(CastItemView view)
        {
            this.view = view;
        }
        /// <summary>
        /// Each call adds new subscriptions, so Close must run between two Opens or the button
        /// collects several handlers and one click toggles more than once.
        /// </summary>
        public void Open(Talent talent)
        {
            this.talent = talent;
            // Only a hired talent with no studio is selectable; a talent busy in a studio or not
            // hired gets the used layout instead.
            if (talent.studio.Value == null && talent.status.Value == TalentStatus.HIRED)
            {
                view.OpenAvailable();
                view.chooseBtn_available.OnClickAsObservable()
                    .Subscribe(_ =>
                    {
                        Choose();
                    })
                    .AddTo(disposables);

                // A UniRx reactive property pushes its current value to a new subscriber, so the
                // checkmark is synced as soon as this subscription is made.
                isChecked.Subscribe(isChecked =>
                {
                    view.ChangeCheck(isChecked);
                })
                .AddTo(disposables);
            }
            else
            {
                view.OpenUsed();
            }
            // Every entry starts unchecked, which matches the presenter clearing castChosen just
            // before it opens the entries.
            isChecked.Value = false;
        }
        SelectCastPresenter selectCastPresenter
        {
            get { return SelectCastPresenter.Instance; }
        }
        public void Close()
        {
            // Clear disposes the click and check subscriptions but leaves the container usable,
            // unlike the Dispose in OnDisable.
            if (disposables.Count > 0)
            {
                disposables.Clear();
            }
            view.Close();
        }
        #endregion

        void Choose()
        {
            var maxCastChosen = selectCastPresenter.maxCastChosen;

            // An unchecked entry is ignored once the cap is reached: with maxCastChosen 2 and two
            // talents chosen, this returns. A checked entry always passes, so it can still be
            // removed.
            if (isChecked.Value == false && !(studioPresenter.castChosen.Count < maxCastChosen))
            {
                return;
            }

            // Add branch: the talent is free, unchecked and there is room. Every other case that
            // gets past the guard falls through to removal.
            if (talent.studio.Value == null && isChecked.Value == false && studioPresenter.castChosen.Count < selectCastPresenter.maxCastChosen)
            {
                // The count is read before the add, so 0 here means this is the first pick, and
                // the next button is shown.
                if (studioPresenter.castChosen.Count <= 0)
                {
                    selectCastPresenter.NextObject(true);
                }
                if (selectCastPresenter.makeMovieTutorPres.tutorial)
                {
                    selectCastPresenter.makeMovieTutorPres.view.handCast.SetActive(false);
                }
                // The second-slot tutorial counts picks. At two picks it points its hand at the
                // make movie button and hides the hint on every entry.
                if (selectCastPresenter.secondTalentTutorialPres.tutorial)
                {
                    selectCastPresenter.secondTalentTutorialPres.talentSelect += 1;
                    if (selectCastPresenter.secondTalentTutorialPres.talentSelect >= 2)
                    {
                        selectCastPresenter.secondTalentTutorialPres.view.handMakeMovie.SetActive(true);
                        for (int j = 0; j < selectCastPresenter.casts.Count; j++)
                        {
                            var cast = selectCastPresenter.casts[j];
                            cast.GetItemView.handMakeMovie.SetActive(false);
                        }
                    }
                }
                // CastSound picks its clip from castCounter and then increments it, so the first
                // pick plays the first clip.
                studioPresenter.castChosen.Add(talent);
                selectCastPresenter.CastSound();
                isChecked.Value = true;
            }
            else
            {
                studioPresenter.castChosen.Remove(talent);
                // Removing the last pick hides the next button again.
                if (studioPresenter.castChosen.Count <= 0)
                {
                    selectCastPresenter.NextObject(false);
                }
                if (selectCastPresenter.makeMovieTutorPres.tutorial)
                {
                    selectCastPresenter.makeMovieTutorPres.view.handCast.SetActive(true);
                }
                if (selectCastPresenter.secondTalentTutorialPres.tutorial)
                {
                    selectCastPresenter.secondTalentTutorialPres.talentSelect -= 1;
                    // Entry hints come back only when fewer than two picks remain and the talent
                    // table has more than two talents.
                    if (selectCastPresenter.secondTalentTutorialPres.talentSelect < 2 && TalentTablePresenter.Instance.talents.Count > 2)
                    {
                        for (int j = 0; j < selectCastPresenter.casts.Count; j++)
                        {
                            var cast = selectCastPresenter.casts[j];
                            cast.GetItemView.handMakeMovie.SetActive(true);
                        }
                    }
                }
                // Keeps castCounter equal to the number of picks, so the next add plays the clip
                // for its own position.
                selectCastPresenter.castCounter -= 1;
                isChecked.Value = false;
            }
            // Runs after either branch, so the counter title and every entry's order number follow
            // the updated list.
            selectCastPresenter.Choose();
        }

        /// <summary>
        /// Shows the 1-based position of this talent in castChosen. With the list [A, B] and this
        /// talent B, IndexOf gives 1 and the view shows 2.
        /// </summary>
        public void RefreshOrder()
        {
            if (!isChecked.Value)
            {
                return;
            }
            view.RefreshOrder(System.Array.IndexOf(studioPresenter.castChosen.ToArray(), talent) + 1);
        }
        public CastItemView GetItemView
        {
            get { return view; }
        }
        /// <summary>
        /// True when a talent is set and has no studio. Unlike the test in Open, the talent status
        /// is not checked.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                var temp = false;
                if (talent != null && talent.studio.Value == null)
                {
                    temp = true;
                }
                return temp;
            }
        }
    }
}
