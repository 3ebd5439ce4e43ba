/*
 * Drives the prominence reward popup's visuals. Initialize localizes the labels and hides the
 * panel. Open bounces the panel in with a two-step scale tween, then reveals each popupContent
 * entry in turn from a MEC coroutine tagged "popup". While the golden ticket tutorial key is not
 * stored, that reveal stops before the last entry and hands PopUpLast to the tutorial as a
 * callback. skip kills the tagged coroutine and shows every entry at once; Close hides the entries
 * and restores the half scale that Open tweens up from.
 */
using System.Collections;
using System.Collections.Generic;

//UnityEngine
using UnityEngine;
using UnityEngine.UI;

using I2.Loc;

//UniRx
using UniRx;

//MovementEffects
using MovementEffects;

//DoTween
using DG.Tweening;
using Belvovia.Achievements;

namespace Belvovia.PopUp
{
    public class PrestigePopUpView:MonoBehaviour
    {
        //Reference
        public Button claimBtn;
        public Button skipBtn;

        public Text GoldenTicketText;
        public Text AtLevel;

        /// <summary>
        /// Entries revealed one by one; the last one is held back while the golden ticket tutorial
        /// key is not stored.
        /// </summary>
        public GameObject[] popupContent;

        //Localization
        public Text prominenceTitle;
        public Text infoTitle;
        public Text rewardTitle;
        public Text claimText;

        //Tutorial
        private ProminenceTutorialPresenter tutorPres;

        //Popup
        public float PopUpDuration;

        public void Initialize()
        {
            // Hides every entry so the first reveal starts from an empty panel.
            BacktoNormal(false);
            //Localization
            prominenceTitle.text = LocalizationManager.GetTermTranslation("UI/POPUP_PROMINENCECLAIM_PROMINENCE");
            infoTitle.text = LocalizationManager.GetTermTranslation("UI/POPUP_PROMINENCECLAIM_INFO");
            rewardTitle.text = LocalizationManager.GetTermTranslation("UI/POPUP_PROMINENCECLAIM_REWARD");
            claimText.text = LocalizationManager.GetTermTranslation("Extra/CLAIM");

            // Half scale is the starting point for Open's bounce to 1.2 and back to 1.
            gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            skipBtn.gameObject.SetActive(false);
            gameObject.SetActive(false);
        }

        public void Open(ProminenceTutorialPresenter tutorPres)
        {
            this.tutorPres = tutorPres;

            AtLevel.text = PrestigePresenter.Instance.prominenceLevel.ToString();

            gameObject.SetActive(true);
            // Scales up to 1.2 and then down to 1, taking 0.1 s for each step; the entry reveal
            // starts only after the second tween completes.
            gameObject.transform.DOScale(1.2f, 0.1f).OnComplete(() =>   //1.2f  1f  0.5f  0.1f
            {
                gameObject.transform.DOScale(1f, 0.1f).OnComplete(() =>
                {
                    // Skip is offered only once the tutorial key is stored; otherwise the tutorial
                    // drives the last step.
                    if (Persistence.Exists(tutorPres.startGoldenTicketTutorialKey))
                    {
                        skipBtn.gameObject.SetActive(true);
                    }
                    // The "popup" tag lets skip kill this coroutine by name.
                    Timing.RunCoroutine(PopUp(),"popup");
                });
            }); 
        }

        public void skip()
        {
            // Stops the staged reveal wherever it has reached, then shows every entry at full
            // scale.
            Timing.KillCoroutines("popup");

            skipBtn.gameObject.SetActive(false);
            BacktoNormal(true);
        }

        /// <summary>
        /// Resets each entry to unit scale first, so a reveal interrupted mid-tween is not left
        /// enlarged, then shows or hides all entries.
        /// </summary>
        public void BacktoNormal(bool active)
        {
            for (int i = 0; i < popupContent.Length; i++)
            {
                popupContent[i].transform.localScale = new Vector3(1f, 1f, 1f);
                popupContent[i].SetActive(active);
            }
        }

        IEnumerator<float> PopUp()
        {
            // Example: PopUpDuration 2 with 5 entries gives 0.4 s per step, and each entry's pop
            // runs 0.16 s up to 1.25 and 0.16 s back to 1.
            float delay = PopUpDuration / popupContent.Length;

            yield return Timing.WaitForSeconds(delay);

            for (int i = 0; i < popupContent.Length; i++)
            {
                popupContent[i].SetActive(true);
                popupContent[i].transform.DOScale(1.25f, delay * 0.4f).OnComplete(() => 
                {
                    popupContent[i].transform.DOScale(1f, delay * 0.4f);
                });
                // When the tutorial key is missing, the loop stops after the second-to-last entry
                // (i == 3 with 5 entries), and the tutorial is given PopUpLast to show the final
                // one.
                if (i == popupContent.Length - 2 && !Persistence.Exists(tutorPres.startGoldenTicketTutorialKey))
                {
                    tutorPres.startGoldenTicketTutorial(PopUpLast);
                    break;
                }
                yield return Timing.WaitForSeconds(delay);
            }

            // Reached only when the loop was not cut short; all entries are forced to their final
            // state and skip is hidden because nothing is left to reveal.
            if (Persistence.Exists(tutorPres.startGoldenTicketTutorialKey))
            {
                BacktoNormal(true);
                skipBtn.gameObject.SetActive(false);
            }
        }

        public void PopUpLast()
        {
            // Uses the same per-entry delay as PopUp, so the last entry pops with matching timing.
            float delay = PopUpDuration / popupContent.Length;
            popupContent[popupContent.Length - 1].SetActive(true);
            popupContent[popupContent.Length - 1].transform.DOScale(1.25f, delay * 0.4f).OnComplete(() =>
            {
                popupContent[popupContent.Length - 1].transform.DOScale(1f, delay * 0.4f);
            });

        }

        public void Close()
        {
            BacktoNormal(false);

            // Back to half scale so the next Open bounces from the same start.
            gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            gameObject.SetActive(false);
        }
   }
}
