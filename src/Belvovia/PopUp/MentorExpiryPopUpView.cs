/*
 * Shows the mentor expiry popup. Open activates the root, fills the cost, name, title and
 * description, and pops the PopUP child to 1.2 and then 1.0 scale. BackToDefault returns that
 * child to half scale and hides the root.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia.PopUp
{
	public class MentorExpiryPopUpView : MonoBehaviour
	{
		public Button OkayBtn;
		public Button NahBtn;
		public Text Title;
		public Text MentorName;
		public Text Description;
		public Text OkayBtnText;
		public Text NahBtnText;
		public Image mentorImage;
		public Transform PopUP;

		public void Initialize()
		{
			BackToDefault();
			NahBtnText.text = I2.Loc.LocalizationManager.GetTermTranslation("Extra/NAH");
		}

		public void Open(string mentorID,string cost, string itemdesc)
		{
			gameObject.SetActive(true);

            OkayBtnText.text = cost; 
			MentorName.text = I2.Loc.LocalizationManager.GetTermTranslation("IAP Item/" + mentorID);
			// The title is formatted from MentorName.text, so the name must be set on the line
			// above first.
			Title.text = String.Format(I2.Loc.LocalizationManager.GetTermTranslation("UI/POPUP_MENTOREXPIRED_TITLE"), MentorName.text);
			Description.text = itemdesc;
			mentorImage.sprite = Utility.GetIcon("MentorPopUp/" + mentorID);
			PopUP.DOScale(1.2f, 0.1f).OnComplete(() =>
			{
				PopUP.DOScale(1f, 0.1f);
			});
		}

		public void BackToDefault()
		{
			PopUP.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			gameObject.SetActive(false);
		}
	}
}
