/*
 * Fills the leave popup's localized texts once and animates its appearance. Initialize shrinks it
 * to half scale and hides it. Open pops it from 0.5 up to 1.2 and then settles at 1.0, in two
 * 0.1-second tweens. Close restores half scale, so the next Open starts from the same point.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Belvovia.PopUp
{
	public class LeaveView : MonoBehaviour
	{
		public Button yesBtn;
		public Button noBtn;
		public Text leaveTitle;
		public Text stayBtnTitle;
		public Text leaveBtnTitle;
		public Text leaveInfo;

		public void Initialize()
		{
			gameObject.transform.localScale = new Vector3 (0.5f, 0.5f, 0.5f);

			leaveTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/POPUP_LEAVE_LEAVE");
			stayBtnTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/POPUP_LEAVE_STAYBUTTONINFO");
			leaveBtnTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/POPUP_LEAVE_LEAVEBUTTONINFO");
			leaveInfo.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/POPUP_LEAVE_INFO");

			gameObject.SetActive (false);
		}

		public void Open()
		{
			gameObject.SetActive(true);
			gameObject.transform.DOScale (1.2f, 0.1f).OnComplete (()=>
				{
					gameObject.transform.DOScale(1.0f,0.1f);
				});
		}

		public void Close()
		{
			gameObject.transform.localScale = new Vector3 (0.5f, 0.5f, 0.5f);
			gameObject.SetActive(false);
		}
	}
}
