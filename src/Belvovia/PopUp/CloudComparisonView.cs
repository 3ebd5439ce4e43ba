/*
 * Shows cloud and local save values side by side and plays a staggered reveal of its content
 * blocks. Open writes the cloud strings supplied by the caller and the local values read from
 * Persistence under localsaveKeys, then pops the panel. Once the pop ends, it shows skipBtn and
 * starts the PopUp coroutine with the tag "popup". Both the end of that coroutine and skip leave
 * every block active at scale 1 with skipBtn hidden. Close hides the blocks again and returns the
 * panel to half scale.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using DG.Tweening;
using System.Collections.Generic;
using MovementEffects;
using Belvovia;
using System.Collections;

namespace Belvovia.PopUp
{
	public class CloudComparisonView : MonoBehaviour
	{
		public Button chooseLocalButton;
		public Button chooseCloudButton;
		public Button skipBtn;
		public string[] localsaveKeys;
		public Text[] localAmountText;
		public Text[] cloudAmountText;

		public Text cloudTitle;
		public Text localTitle;

		public Text totalLocalRevenueText;
		public Text totalCloudRevenueText;
		public Text totalGemLocalText;
		public Text totalGemCloudText;
		public Text playtimeLocalText;
		public Text playtimeCloudText;
		public Text titleText;
		public Text infoText;
		public Text infoLocalText;
		public Text localButtonText;
		public Text cloudButtonText;

		public GameObject[] popupContent;
		public float PopUpDuration;

		public void Initialize()
		{
			// Content blocks start hidden so that the reveal can bring them in one by one.
			BacktoNormal(false);
			cloudTitle.text = LocalizationManager.GetTermTranslation("UI/POPUP_CLOUDCOMPARISON_CLOUDTITLE");
			localTitle.text = LocalizationManager.GetTermTranslation("UI/POPUP_CLOUDCOMPARISON_LOCALTITLE");
			totalLocalRevenueText.text = totalCloudRevenueText.text = LocalizationManager.GetTermTranslation("UI/POPUP_CLOUDCOMPARISON_TOTALREVENUETITLE");
			totalGemLocalText.text = totalGemCloudText.text = LocalizationManager.GetTermTranslation("UI/POPUP_CLOUDCOMPARISON_CURRENTGEMTITLE");
			playtimeLocalText.text = playtimeCloudText.text = LocalizationManager.GetTermTranslation("UI/POPUP_CLOUDCOMPARISON_PLAYTIMETITLE");
			titleText.text = LocalizationManager.GetTermTranslation("UI/POPUP_CLOUDCOMPARISON_TITLE");
			cloudButtonText.text = LocalizationManager.GetTermTranslation("UI/POPUP_CLOUDCOMPARISON_BUTTONCLOUDTEXT");
			localButtonText.text = LocalizationManager.GetTermTranslation("UI/POPUP_CLOUDCOMPARISON_BUTTONLOCALTEXT");
			infoText.text = LocalizationManager.GetTermTranslation("UI/POPUP_CLOUDCOMPARISON_INFOTEXT");
			infoLocalText.text = LocalizationManager.GetTermTranslation("UI/POPUP_CLOUDCOMPARISON_INFOLOCALTEXT");
			gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            gameObject.SetActive(false);
		}

		/// <summary>
		/// localsaveKeys, cloudAmountText and cloudAmount need at least as many entries as
		/// localAmountText. The last index is a playtime, read as a float and formatted by
		/// Utility.ToDayTime; earlier indices are doubles shown abbreviated. With four texts, for
		/// example, indices 0 to 2 are amounts and index 3 is playtime.
		/// </summary>
		public void Open(string[] cloudAmount)
		{
			for (int i = 0; i < localAmountText.Length; i++)
			{
				// An empty cloud value is displayed as 0.
				if (cloudAmount[i] == string.Empty)
				{
					cloudAmountText[i].text = "0";
				}
				else
				{
					cloudAmountText[i].text = cloudAmount[i];
				}

				if (i >= localAmountText.Length - 1)
				{
					if (Persistence.Exists(localsaveKeys[i]))
					{
                        localAmountText[i].text = (Utility.ToDayTime(Utility.ObjectConversion<float>(Persistence.LoadObject(localsaveKeys[i]))));
                    }
					else
					{
						// A missing local playtime key shows zero time; a missing amount key shows
						// "0".
						localAmountText[i].text = Utility.ToDayTime(0f);
					}					
				}
				else
				{
					if (Persistence.Exists(localsaveKeys[i]))
					{
						localAmountText[i].text = (Utility.ToAbbreviation(Utility.ObjectConversion<double>(Persistence.LoadObject(localsaveKeys[i]))).ToString());
                    }
					else
					{
						localAmountText[i].text = "0";
					}
				}
			}

			gameObject.SetActive(true);

			gameObject.transform.DOScale(1.2f, 0.1f).OnComplete(() =>
			{
				// skipBtn and the reveal wait until the panel has settled at full size.
				gameObject.transform.DOScale(1.0f, 0.1f).OnComplete(() => {
                    skipBtn.gameObject.SetActive(true);
                    Timing.RunCoroutine(PopUp(), "popup");
                });;
			});
		}

        public void skip()
        {
            // Stops the reveal partway through and jumps straight to its end state.
            Timing.KillCoroutines("popup");
            skipBtn.gameObject.SetActive(false);
            BacktoNormal(true);
        }

        public void BacktoNormal(bool active)
        {
            for (int i = 0; i < popupContent.Length; i++)
            {
                popupContent[i].transform.localScale = new Vector3(1f, 1f, 1f);
                popupContent[i].SetActive(active);
            }
        }

		/// <summary>
		/// Waits one step, then reveals one block per step; each block pops to 1.25 and back within
		/// 80% of the step. With a PopUpDuration of 2 and four blocks, the step is 0.5 s and the
		/// whole reveal takes 2.5 s.
		/// </summary>
		IEnumerator<float> PopUp()
		{
			float delay = (PopUpDuration  / popupContent.Length);
			yield return Timing.WaitForSeconds(delay);

			for (int i = 0; i < popupContent.Length; i++)
			{
				popupContent[i].SetActive(true);
				popupContent[i].transform.DOScale(1.25f, delay * 0.4f).OnComplete(() =>
				{
					popupContent[i].transform.DOScale(1.0f, delay * 0.4f);
				});
				yield return Timing.WaitForSeconds(delay);
			}
            // Resets any scale a tween left partway and hides skip, which matches the state that
            // skip produces.
            BacktoNormal(true);
            skipBtn.gameObject.SetActive(false);
		}

		public void Close()
		{
            BacktoNormal(false);
            gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            gameObject.SetActive(false);
		}
	}
}
