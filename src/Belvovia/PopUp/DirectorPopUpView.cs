/*
 * Animates the director level-up pop-up. Open scales the front panel to 1.2 and back to 1, then
 * starts the PopUp coroutine under the "popup" tag. That coroutine reveals each popupContent entry
 * in turn with a bounce, waiting PopUpDuration divided by the entry count between steps. The entry
 * tagged animStart also starts an animator clip under the "anim" tag, and the special effect turns
 * on 1.1 seconds later. In tutorial mode the reveal stops after the second-to-last entry and hands
 * over to the decoration tutorial, whose callback reveals the last entry. skip() kills both
 * coroutines and jumps to the finished state through BacktoNormal, which also writes the
 * presenter's isOpen flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MovementEffects;
using UnityEngine.UI;

namespace Belvovia.PopUp
{
	public class DirectorPopUpView : MonoBehaviour
	{
		public Text levelUpTitle, unlockTitle, newDiscoveryTitle, btnTitle;
		public Button Okay, skipBtn;
		public Transform front;
		public Text Title, Level, discoveryReward;
		public Image[] Icon;
		public Text[] levelAnim;
		public GameObject[] popupContent;
		public GameObject specialEffect;
		private bool tutorial;
		private DecorationTutorialPresenter tutorPres;
		public float PopUpDuration;

		public Animator anim;

		public void Initialize()
		{
			BacktoNormal(false);
			// Initialize and Close both leave the front panel at half scale, which is where Open's
			// grow tween starts.
			front.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			gameObject.SetActive(false);

			levelUpTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("Extra/LEVELUP");
			unlockTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/POPUP_LEVELUP_UNLOCK");
			newDiscoveryTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/POPUP_LEVELUP_NEWDISCOVERY");
			btnTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/POPUP_LEVELUP_OKAYBUTTON_INFO");
		}

		public void Open(DecorationTutorialPresenter tutorPres = null, bool tutorial = false, bool first = false)
		{
			this.tutorPres = tutorPres;
			this.tutorial = tutorial;
			gameObject.SetActive(true);
			
			front.DOScale(1.2f, 0.1f).OnComplete(() =>
			{
				front.DOScale(1, 0.1f).OnComplete(() =>
				{
					skipBtn.gameObject.SetActive(true);
					Timing.RunCoroutine(PopUp(first), "popup");
				});
			});
		}

		public void skip()
		{
			Timing.KillCoroutines("popup");
			// An inactive effect means the startAnim coroutine has not finished, so the animator
			// is forced to idle and the effect is shown at once.
			if (!specialEffect.activeInHierarchy)
			{
				anim.Play("idle");
				Timing.KillCoroutines("anim");
				specialEffect.SetActive(true);
			}
			skipBtn.gameObject.SetActive(false);
			BacktoNormal(true);
		}

		public void BacktoNormal(bool active)
		{
			if (!active)
			{
				specialEffect.SetActive(false);
			}

			for (int i = 0; i < popupContent.Length; i++)
			{
				popupContent[i].transform.localScale = new Vector3(1, 1, 1);
				popupContent[i].SetActive(active);
				// With tutorial and active both set, entries stop at the second-to-last one; the
				// last entry appears only when the tutorial callback runs, and the method returns
				// early with isOpen true.
				if (popupContent.Length - 2 == i && tutorial && active)
				{
					tutorPres.DecorTutorial(() =>
					{
						popupContent[popupContent.Length - 1].transform.localScale = new Vector3(1, 1, 1);
						popupContent[popupContent.Length - 1].SetActive(active);

						skipBtn.gameObject.SetActive(false);
					});
					DirectorPopUpPresenter.Instance.isOpen = true;
					return;
				}

			}
			DirectorPopUpPresenter.Instance.isOpen = active;
			skipBtn.gameObject.SetActive(false);
		}

		IEnumerator<float> PopUp(bool first = false)
		{
			// For example, a PopUpDuration of 2 with 4 entries gives 0.5 s per step, and each
			// bounce takes 0.2 s up and 0.2 s back.
			float delay = PopUpDuration / popupContent.Length;
			yield return Timing.WaitForSeconds(delay);
			for (int i = 0; i < popupContent.Length; i++)
			{
				popupContent[i].SetActive(true);
				if (popupContent[i].tag == "animStart")
				{
					if (first)
					{
						Timing.RunCoroutine(startAnim("actionFirst"), "anim");
					}
					else
					{
						Timing.RunCoroutine(startAnim("action"), "anim");
					}
				}
				popupContent[i].transform.DOScale(new Vector3(1.25f, 1.25f, 1.25f), delay * .4f).OnComplete(() =>
				{
					popupContent[i].transform.DOScale(new Vector3(1, 1, 1), delay * .4f);
				});

				yield return Timing.WaitForSeconds(delay);
				// In tutorial mode the loop ends here, so the last entry is left to the tutorial
				// callback.
				if (popupContent.Length - 2 == i && tutorial)
				{

					tutorPres.DecorTutorial(() =>
					{
						popupContent[popupContent.Length - 1].SetActive(true);
						popupContent[popupContent.Length - 1].transform.DOScale(new Vector3(1.25f, 1.25f, 1.25f), delay * .4f).OnComplete(() =>
						{
							popupContent[popupContent.Length - 1].transform.DOScale(new Vector3(1, 1, 1), delay * .4f);
						});

						BacktoNormal(true);

						skipBtn.gameObject.SetActive(false);
					});
					break;
				}
			}

			// Without a tutorial, the final state is applied once every entry has been revealed.
			if (!tutorial)
			{
				BacktoNormal(true);
				skipBtn.gameObject.SetActive(false);
			}

		}

		IEnumerator<float> startAnim(string clip)
		{
			anim.Play(clip);
			yield return Timing.WaitForSeconds(1.1f);
			specialEffect.SetActive(true);
		}

		public void Close()
		{
			BacktoNormal(false);
			front.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			gameObject.SetActive(false);
		}
	}
}
