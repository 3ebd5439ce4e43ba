/*
 * Shows the skip-movie tutorial dialogue and its hand hints. Text is typed by opentext for the
 * first bubble or by swaptext when moving between bubble slots. Either way typing ends in
 * skipText, which shows the full text and may run a one-shot callback. After delays from
 * TutorialPresenter it re-enables the panel button. giveGem and SwapHand switch between the skip
 * hand and the confirm hand, and Finish hides the hints, closes the text and sends the completion
 * event.
 */
using DG.Tweening;
using I2.Loc;
using MovementEffects;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using JSAM;

namespace Belvovia
{
	public class SkipMovieTutorialView : MonoBehaviour
	{
		#region VARIABLE

		#region SMALLCONVO
		private GameObject handSkip;
		GameObject handTap;
		public GameObject handConfirmSkip;
		public Text[] smallConvoText;
		public Text[] nameText;
		public Animator[] smallconvoAnim;
		public GameObject[] handNext;
		public Image[] icon;
		public Button smallConvoPanelBtn;
		public Button skipTextBtn;
		public Button cancelBtn;
		private Animator currentAnim;
		private Text currentText;
		private Transform parent;
		string currentcontent;
		bool disableMasking;
		System.Action callback;
		#endregion

		private Tween tween;
		#endregion

		#region CUSTOM FUNCTION

		#region TUTORIAL
		public void startTutorial()
        {
			GlobalGameEvent.OnSendDesignTutorial(ProgressionEvent.SkipMovie, false);
			smallConvoPanelBtn.gameObject.SetActive(true);
			// The panel button starts disabled; skiptext enables it once the first text is fully
			// shown.
			smallConvoPanelBtn.interactable = false;
			openText("tutorial_25");
		}

		public void giveGem(GameObject hand)
		{
			handSkip = hand;
			handSkip.SetActive(true);
		}

		public void SwapHand()
		{
			// Does nothing until giveGem has supplied the hand.
			if (handSkip == null)
				return;
			// If the skip hand is visible, it switches to the confirm hand, and the reverse. With
			// neither visible, nothing changes.
			if (handSkip.activeInHierarchy)
            {
				handSkip.SetActive(false);
				handConfirmSkip.SetActive(true);
            }
			else if (handConfirmSkip.activeInHierarchy)
            {
				handSkip.SetActive(true);
				handConfirmSkip.SetActive(false);
			}
		}

		public void Finish()
		{
			if (handSkip != null && handSkip.activeInHierarchy)
				handSkip.SetActive(false);
			handConfirmSkip.SetActive(false);
			handTap.SetActive(false);
			CloseText();
			GlobalGameEvent.OnSendDesignTutorial(ProgressionEvent.SkipMovie, true);
		}

		public void skipText()
		{
			skipTextBtn.gameObject.SetActive(false);
			Timing.RunCoroutine(skiptext());
		}

		private IEnumerator<float> skiptext()
		{
			if (tween != null)
				tween.Kill();
			Timing.KillCoroutines("swaptext");
			Timing.KillCoroutines("opentext");
			currentText.text = currentcontent;
			yield return Timing.WaitForSeconds(TutorialPresenter.Instance.delayHand);
			// Runs only when disableMasking is set, and is nulled after one call, so a second skip
			// cannot repeat it.
			if (disableMasking && callback != null)
			{
				callback();
				callback = null;
			}
			// Hidden when disableMasking is set, matching swaptext, which hides the panel button
			// in that case.
			handTap.SetActive(!disableMasking);
			yield return Timing.WaitForSeconds(TutorialPresenter.Instance.delaySkip);
			smallConvoPanelBtn.interactable = true;
		}

		public void openText(string msg, bool director = false, bool disableMasking = false)
		{
			this.disableMasking = disableMasking;
			string content = LocalizationManager.GetTermTranslation("Tutorial/" + msg);
			parent = smallConvoText[0].transform.parent;

			currentText = smallConvoText[0];
			handTap = handNext[0];
			handTap.SetActive(false);

			// director shows the player's stored name; otherwise the localized cat-name term is
			// used. The icon comes from msg in both cases.
			if (director)
			{
				nameText[0].text = PlayerPersistence.Instance.name.Value;
				icon[0].sprite = TutorialPresenter.Instance.Icon(msg);
			}
			else
            {
				nameText[0].text = LocalizationManager.GetTermTranslation("Tutorial Variable/CatName");
				icon[0].sprite = TutorialPresenter.Instance.Icon(msg);
			}
			icon[0].SetNativeSize();
			parent.gameObject.SetActive(true);
			// Kills any running opentext so only one typing coroutine exists.
			Timing.KillCoroutines("opentext");

			Timing.RunCoroutine(opentext(smallconvoAnim[0], smallConvoText[0], content), "opentext");
		}

		private IEnumerator<float> opentext(Animator anim, Text text, string content)
		{
			smallConvoPanelBtn.interactable = false;

			currentText = text;
			text.text = string.Empty;
			currentcontent = content;
			anim.Play("in");
			currentAnim = anim;
			TutorialPresenter.Instance.playTextSound();
			yield return Timing.WaitForSeconds(0.26f);
			text.gameObject.SetActive(true);
			nameText[0].gameObject.SetActive(true);
			skipTextBtn.gameObject.SetActive(true);
			tween = text.DOText(content, TutorialPresenter.Instance.textSpeed).OnComplete(() =>
			{
				skipText();
			});
		}

		public void CloseText()
        {
			Timing.RunCoroutine(closetext());
        }

		public IEnumerator<float> closetext()
		{
			// Uses currentAnim and handTap, so openText or SwapText must have run first.
			currentAnim.Play("out");
			handTap.SetActive(false);
			currentText.gameObject.SetActive(false);
			for (int i = 0; i < nameText.Length; i++)
				nameText[i].gameObject.SetActive(false);
			yield return Timing.WaitForSeconds(0.4f);
			parent.gameObject.SetActive(false);
			smallConvoPanelBtn.gameObject.SetActive(false);
			skipTextBtn.gameObject.SetActive(false);
		}

		public void SwapText(string msg, bool director, bool disableMasking = false, System.Action callback = null)
		{
			this.disableMasking = disableMasking;
			this.callback = callback;
			string content = LocalizationManager.GetTermTranslation("Tutorial/" + msg);
			Animator animIn = smallconvoAnim[0];
			Animator animOut = smallconvoAnim[0];
			Text nextText = smallConvoText[0];

			// Treats the arrays as parallel slots with the same indices. A slot whose animator
			// parent is active is outgoing, and its text, hand and name are hidden. An inactive
			// slot is incoming and gets filled. With slot 0 active and slot 1 inactive, animOut is
			// 0 and animIn is 1; if several slots are inactive, the last one wins.
			for (int i = 0; i < smallconvoAnim.Length; i++)
			{
				if (smallconvoAnim[i].transform.parent.gameObject.activeInHierarchy)
				{
					animOut = smallconvoAnim[i];
					smallConvoText[i].gameObject.SetActive(false);
					handNext[i].gameObject.SetActive(false);
					nameText[i].gameObject.SetActive(false);
				}
				else
				{
					animIn = smallconvoAnim[i];
					nextText = smallConvoText[i];
					nameText[i].gameObject.SetActive(true);
					nextText.text = string.Empty;
					handTap = handNext[i];
					icon[i].sprite = TutorialPresenter.Instance.Icon(msg);
					icon[i].SetNativeSize();
					if (director)
					{
						nameText[i].text = PlayerPersistence.Instance.name.Value;
					}
					else
					{
						nameText[i].text = LocalizationManager.GetTermTranslation("Tutorial Variable/CatName");
					}
				}
			}
			handTap.SetActive(false);
			// Stops typing still in progress, so only the new text is typed.
			Timing.KillCoroutines("swaptext");
			Timing.KillCoroutines("opentext");

			Timing.RunCoroutine(swaptext(animOut, animIn, nextText, content), "swaptext");
		}

		public IEnumerator<float> swaptext(Animator animOut, Animator animIn, Text nextText, string content)
		{
			// With disableMasking the panel button is hidden for this step.
			smallConvoPanelBtn.gameObject.SetActive(!disableMasking);
			smallConvoPanelBtn.interactable = false;
			currentText = nextText;
			currentcontent = content;
			animIn.transform.parent.gameObject.SetActive(true);
			skipTextBtn.gameObject.SetActive(false);
			animOut.Play("out");
			// parent still holds the previous panel here, and it is deactivated now. After the
			// wait it is re-pointed to the incoming panel, so the next swap or closetext acts on
			// that one.
			parent.gameObject.SetActive(false);
			animIn.Play("in");
			currentAnim = animIn;
			TutorialPresenter.Instance.playTextSound();
			yield return Timing.WaitForSeconds(0.26f);
			nextText.gameObject.SetActive(true);
			skipTextBtn.gameObject.SetActive(true);
			parent = animIn.transform.parent;
			tween = nextText.DOText(content, TutorialPresenter.Instance.textSpeed).OnComplete(() =>
			{
				skipText();
			});
		}
		#endregion
		#endregion
	}
}
