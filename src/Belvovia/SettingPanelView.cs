/*
 * Slides the settings panel in and out horizontally with DOTween and fills in its localized texts.
 * The presenter reads the buttons, colours and labels this view exposes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Belvovia
{
	public class SettingPanelView : MonoBehaviour, ISidePanelView
	{
		public Button previousBtn;
		public Button sfxSetting;
		public Button bgmSetting;
		public Button creditSetting;
		public Button notifBtn;
		public Button moreGamesBtn;
		public Button supportBtn;
		public Button rateUs;
		public Button restorePurchase;
		public Color DisableButton;
		public Color EnableButton;
		public Text SFXText;
		public Text NotifText;
		public Text BGMText;
		public Text versionCode;

		public Text[] ButtonText;
		public Text[] TitleText;
		public RectTransform myRectTrans;

		Tween tween;

		/// <summary>
		/// The panel starts hidden. Texts come from terms numbered by array index, so TitleText[2]
		/// reads the term ending in _TITLE_2.
		/// </summary>
		public void Initialize()
		{
			gameObject.SetActive(false);
			for(int i=0; i<this.TitleText.Length; i++){
				this.TitleText[i].text = I2.Loc.LocalizationManager.GetTermTranslation("UI/SIDEPANEL_SETTING_TITLE_"+i);
			}

			for(int i=0; i<this.ButtonText.Length; i++){
				this.ButtonText[i].text = I2.Loc.LocalizationManager.GetTermTranslation("UI/SIDEPANEL_SETTING_INFO_"+i);
			}
		}

		/// <summary>
		/// Killing the running tween first stops a pending Close from firing its OnComplete and
		/// hiding the panel just after it reopened.
		/// </summary>
		public void Open()
		{
			if (tween != null)
			{
				tween.Kill();
			}
			tween = myRectTrans.DOAnchorPosX(-440f, 0.3f);
			gameObject.SetActive(true);
		}


		public void Close()
		{
			if (tween != null)
			{
				tween.Kill();
			}
			// Slides to x = 440 over 0.3 s and deactivates the panel only once the slide has
			// finished.
			tween = myRectTrans.DOAnchorPosX(440f, 0.3f).OnComplete(UnactiveMenu);
		}

		void UnactiveMenu(){
			gameObject.SetActive(false);
		}

		public Button PreviousBtn()
		{
			return previousBtn;
		}

		public GameObject GameObject()
		{
			return gameObject;
		}
	}
}
