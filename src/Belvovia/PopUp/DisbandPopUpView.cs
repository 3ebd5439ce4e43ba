/*
 * Fills the disband panel for a talent with its class name, level, title, icon and an info line
 * that contains the class name, then pops it in with a 1.2 bounce. Initialize starts the panel
 * hidden at half scale, while Close only hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Belvovia.PopUp
{
	public class DisbandPopUpView : MonoBehaviour
	{
		public Text infoTxt, classTxt, lvlTxt, titleTxt;
		public Image icon;
		public Button OkayBtn, CancelBtn;

		public void Initialize()
		{
			gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			gameObject.SetActive(false);
		}

		public void Open(Talent talent)
		{

			classTxt.text = I2.Loc.LocalizationManager.GetTermTranslation("Talent Class/" + talent.model.G2U_ID);
			lvlTxt.text = talent.level.Value.ToString();
			// The info line reuses classTxt.text, so the class name has to be set first.
			infoTxt.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("UI/POPUP_DISBAND_INFO"), classTxt.text);
			titleTxt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/POPUP_DISBAND_TITLE");

			icon.sprite = Utility.GetIcon("Icon/Talent/" + talent.model.G2U_ID);

			gameObject.SetActive(true);
			gameObject.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.1f).OnComplete(() =>
			{
				gameObject.transform.DOScale(new Vector3(1f, 1f, 1f), 0.1f);
			});

		}

		/// <summary>
		/// The scale is not reset here, so later opens bounce from full size instead of from half
		/// scale.
		/// </summary>
		public void Close()
		{
			gameObject.SetActive(false);
		}
	}
}
