/*
 * Shows the error panel with its localized title, info and button text, refreshed on every Open.
 * Close returns it to half scale and hides it, so each Open bounces from 0.5 up to 1.2 and settles
 * at 1.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;

namespace Belvovia.PopUp
{
	public class ErrorPopUpView : MonoBehaviour
	{
		public Button OkayButton;
		public Text titleText, infoText, buttonText;

		public void Initialize()
		{
			gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			gameObject.SetActive(false);
		}

		public void Open()
		{
			titleText.text = LocalizationManager.GetTermTranslation("UI/POPUP_ERROR_TITLE");
			infoText.text = LocalizationManager.GetTermTranslation("UI/POPUP_ERROR_INFO");
			buttonText.text = LocalizationManager.GetTermTranslation("UI/POPUP_ERROR_OKAYBUTTON");

			gameObject.SetActive(true);
			gameObject.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.1f).OnComplete(() =>
			{
				gameObject.transform.DOScale(new Vector3(1f, 1f, 1f), 0.1f);
			});

		}

		public void Close()
		{
			gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			gameObject.SetActive(false);
		}
	}
}
