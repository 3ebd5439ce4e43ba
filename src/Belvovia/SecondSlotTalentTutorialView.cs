/*
 * Drives a tutorial speech bubble. openText fills in the name, icon and localized text, then
 * starts a coroutine that plays the bubble in and types the text with a tween. When typing ends or
 * skip is pressed, skipText shows the full text and runs the stored callback. It then shows the
 * tap hand and, after delays from TutorialPresenter, enables the conversation button. CloseText
 * plays the bubble out, and finish hides the mask and sends the completion event.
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
	public class SecondSlotTalentTutorialView : MonoBehaviour
	{
		#region COMPONENT
		#region STUDIO
		#region CANVAS
		GameObject handTap;
		public GameObject handMakeMovie;
		#endregion
		#endregion

		#endregion

		#region VARIABLE

		#region SMALLCONVO
		public Image maskingCast;
		public Text[] smallConvoText;
		public Text[] nameText;
		public Animator[] smallconvoAnim;
		public GameObject[] handNext;
		public Image[] icon;
		public Button smallConvoButton;
		public Button skipTextBtn;
		public Button nextMovieBtn;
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
		public void openText(string msg, bool masking = false, bool disableMasking = false, System.Action callback = null)
		{
			this.callback = callback;
			this.disableMasking = disableMasking;
			// Terms are looked up under the Tutorial/ prefix, so msg is the bare term name, for
			// example tutorial_35.
			string content = LocalizationManager.GetTermTranslation("Tutorial/" + msg);
			icon[0].sprite = TutorialPresenter.Instance.Icon(msg);
			icon[0].SetNativeSize();
			parent = smallConvoText[0].transform.parent;

			currentText = smallConvoText[0];

			currentText.gameObject.SetActive(true);
			nameText[0].gameObject.SetActive(true);
			handTap = handNext[0];
			nameText[0].text = LocalizationManager.GetTermTranslation("Tutorial Variable/CatName");

			handTap.SetActive(false);

			parent.gameObject.SetActive(true);
			// Only one typing coroutine runs at a time: the one tagged opentext is killed before
			// the new one starts.
			Timing.KillCoroutines("opentext");

			Timing.RunCoroutine(opentext(smallconvoAnim[0], smallConvoText[0], content, masking), "opentext");
		}

		private IEnumerator<float> opentext(Animator anim, Text text, string content, bool masking)
		{
			// The conversation button is hidden when disableMasking is set. It stays
			// non-interactable until skiptext enables it.
			smallConvoButton.gameObject.SetActive(!(disableMasking));
			smallConvoButton.interactable = false;
			currentText = text;
			text.text = string.Empty;
			currentcontent = content;
			anim.Play("in");
			currentAnim = anim;
			TutorialPresenter.Instance.playTextSound();
			// Waits 0.26 s for the in animation before the text appears.
			yield return Timing.WaitForSeconds(0.26f);
			currentText.gameObject.SetActive(true);
			nameText[0].gameObject.SetActive(true);
			// The skip button appears only without masking. With masking the text always finishes
			// typing, and the tween's OnComplete then fades the mask in.
			if (!masking)
				skipTextBtn.gameObject.SetActive(true);
			tween = text.DOText(content, TutorialPresenter.Instance.textSpeed).OnComplete(() =>
			  {
				  skipText();
				  if (masking)
				  {
					  // Snaps alpha to 0 before enabling the mask parent, then fades to 0.682 over
					  // 0.133 s, so the mask does not pop in at full strength.
					  maskingCast.DOFade(0, 0);
					  maskingCast.transform.parent.gameObject.SetActive(true);
					  maskingCast.DOFade(0.682f, 0.133f);
				  }
			  });
		}

		public void Unmask()
		{
			// Tweens alpha toward 0.682 over 0.133 s and deactivates the mask parent only on
			// completion. When alpha is already 0.682, this acts as a short delay.
			maskingCast.DOFade(0.682f, 0.133f).OnComplete(() =>
			{ 
				maskingCast.transform.parent.gameObject.SetActive(false);
			});
		}

		public void finish()
        {
			maskingCast.transform.parent.gameObject.SetActive(false);
			handMakeMovie.gameObject.SetActive(false);
			GlobalGameEvent.OnSendDesignTutorial(ProgressionEvent.SecondSlot, true);
		}

		public void CloseText()
		{
			Timing.RunCoroutine(closetext());
		}

		private IEnumerator<float> closetext()
		{
			// currentAnim is set only after opentext has run. Without it there is no bubble to
			// animate out, so only the buttons are hidden.
			if (currentAnim != null)
			{
				currentAnim.Play("out");
				handTap.SetActive(false);
				currentText.gameObject.SetActive(false);
				for (int i = 0; i < nameText.Length; i++)
					nameText[i].gameObject.SetActive(false);
				// Waits 0.4 s for the out animation before deactivating the panel.
				yield return Timing.WaitForSeconds(0.4f);
				parent.gameObject.SetActive(false);
				smallConvoButton.gameObject.SetActive(false);
				smallConvoButton.interactable = false;
				skipTextBtn.gameObject.SetActive(false);
			}
			else
			{
				smallConvoButton.gameObject.SetActive(false);
				smallConvoButton.interactable = false;
				skipTextBtn.gameObject.SetActive(false);
				yield return 0;
			}
		}

		public void skipText()
		{
			skipTextBtn.gameObject.SetActive(false);
			Timing.RunCoroutine(skiptext());
		}

		private IEnumerator<float> skiptext()
		{
			// Kill does not fire OnComplete, so a skip press does not re-enter skipText through
			// the tween.
			if (tween != null)
				tween.Kill();
			currentText.text = currentcontent;
			Timing.KillCoroutines("swaptext");
			Timing.KillCoroutines("opentext");
			yield return Timing.WaitForSeconds(TutorialPresenter.Instance.delayHand);
			// The callback is not cleared, so it runs on every skiptext until openText replaces
			// it.
			if (callback != null)
				callback();
			handTap.SetActive(!disableMasking);
			yield return Timing.WaitForSeconds(TutorialPresenter.Instance.delaySkip);
			smallConvoButton.interactable = true;
		}
		#endregion
		#endregion
	}
}
