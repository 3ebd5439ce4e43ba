/*
 * Runs a one-time second-slot tutorial, gated by a persisted flag. CheckTutorial starts it when
 * the flag is absent and otherwise writes the flag again. StartTutorial picks one of two dialogue
 * paths from the talent count. Both paths end in finish, which saves the flag and disposes the
 * button subscriptions collected in disposable.
 */
using UnityEngine;
using UniRx;
using UnityEngine.UI;

namespace Belvovia
{
    public class SecondSlotTalentTutorialPresenter : MonoBehaviour
    {
        public SecondSlotTalentTutorialView view;
        public SelectCastPresenter castPres;
        public TalentTablePresenter talents;
        public int talentSelect = 0;
        public bool tutorial = false;

        #region CACHE
        /// <summary>
        /// Persistence key whose presence marks the tutorial as already shown; SaveStartTutorial
        /// writes it.
        /// </summary>
        private string startTutorialKey = "tutorial/secondslotstart";
        #endregion

        #region PROPERTY
        private CompositeDisposable disposable = new CompositeDisposable();
        #endregion

        public void CheckTutorial()
        {
            if (!Persistence.Exists(startTutorialKey))
            {
                StartTutorial();
            }
            else
            {
                SaveStartTutorial();
            }
        }

        public void StartTutorial()
        {
            GlobalGameEvent.OnSendDesignTutorial(ProgressionEvent.SecondSlot, false);

            tutorial = true;
            talentSelect = 0;

            // Drops subscriptions from an earlier run, so each button bound below fires once per
            // click.
            disposable.Clear();
            view.skipTextBtn.OnClickAsObservable().Subscribe(_ => {
                view.skipText();
            }).AddTo(disposable);


            // With more than two talents, horizontal building scrolling is locked and unmasked
            // text is shown; its callback reveals the hand hint on every cast item and wires
            // nextMovieBtn to finish. Otherwise masked text is shown, and the conversation button
            // unmasks, closes and finishes.
            if (talents.talents.Count > 2)
            {
                BuildingScrollSnap.Instance.rect.GetComponent<ScrollRect>().horizontal = false;
                view.openText("tutorial_36", masking: false, disableMasking: true, callback: () =>
                {
                    for (int i = 0; i < castPres.casts.Count; i++)
                    {
                        castPres.casts[i].GetItemView.handMakeMovie.SetActive(true);
                    }
                    
                    view.nextMovieBtn.OnClickAsObservable().Subscribe(_ => {
                        finish();
                    }).AddTo(disposable);
                });
            }
            else
            {
                view.openText("tutorial_35", masking: true, disableMasking: false, callback: null);

                view.smallConvoButton.OnClickAsObservable().Subscribe(_ => {
                    view.Unmask();
                    view.CloseText();
                    finish();
                }).AddTo(disposable);
            }
        }

        public void finish()
        {
            // Restores the horizontal scrolling locked in the longer branch; this runs after
            // either branch.
            BuildingScrollSnap.Instance.rect.GetComponent<ScrollRect>().horizontal = true;

            view.CloseText();
            SaveStartTutorial();
            view.finish();
            tutorial = false;
            for (int i = 0; i < castPres.casts.Count; i++)
            {
                castPres.casts[i].GetItemView.handMakeMovie.SetActive(false);
            }
            // Ends every subscription made in StartTutorial, including the one added inside the
            // view callback.
            disposable.Dispose();
        }

        public void SaveStartTutorial()
        {
            Persistence.SaveToString(true, startTutorialKey);
        }
    }
}
