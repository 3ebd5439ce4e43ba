/*
 * Fills and animates the purchase-confirmation popup. Initialize sets the default labels and hides
 * the popup at half scale. One Open overload reads the title, text, icon and cost from an
 * IBuyable; the other uses a fixed type name plus a cost. Both overloads end in CheckCostType,
 * which picks the currency icon to show. Close returns the popup to half scale and hides it, so
 * the pop tween in each Open starts from 0.5. The yes and no buttons are public fields and get no
 * handlers here.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using DG.Tweening;
using UniRx;

namespace Belvovia.PopUp
{
	public class BuyConfirmationView : MonoBehaviour
	{
		public Image itemLogoImg;
		public Text titleItemTxt;
		public Text infoItemTxt;
		public Text titleText;
		public Text noBtnTitle;
		public Button yesBtn;
		public Button noBtn;
		public Text costTxt;
		public GameObject goldenTicketIcon;
		public GameObject gemIcon;
		public Sprite iconTrophy;
		public Sprite iconStudio;
		public Sprite iconSkip;
		public Sprite iconBooster;

		public void Initialize()
		{
			// Half scale is the resting size. Open tweens up to 1.2 and then down to 1.0 over 0.1
			// s each, which makes the popup pop out from small.
			gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			titleText.text = LocalizationManager.GetTermTranslation("UI/POPUP_CASHIERPAYMENT_CASHIERPAYMENT");
			noBtnTitle.text = LocalizationManager.GetTermTranslation("Extra/NAH");
			gameObject.SetActive(false);
		}

		public void Open(IBuyable item)
		{
			gameObject.SetActive(true);

			gameObject.transform.DOScale(1.2f, 0.1f).OnComplete(() =>
			{
				gameObject.transform.DOScale(1.0f, 0.1f);
			});

			// Trophy-cost items use fixed trophy-exchange texts and the trophy sprite. Every other
			// item builds its icon path and localization terms from its ID; for example, ID 5
			// gives Icon/Store/5 and Store Item/5.
			if (item.GetCostType == CostType.TROPHY)
			{
				itemLogoImg.sprite = iconTrophy;
				titleItemTxt.text = LocalizationManager.GetTermTranslation("UI/MENU_TROPHY_TROPHYEXCHANGETITLE");
				infoItemTxt.text = LocalizationManager.GetTermTranslation("UI/MENU_TROPHY_TROPHYEXCHANGEDESCRIPTION");
				titleText.text = LocalizationManager.GetTermTranslation("UI/POPUP_BUYCONFIRMATION_TITLE");
			}
			else
			{
				// Items that are not trophy-cost must be Store instances here, because
				// store.model.itemNumber is read for the description.
				Store store = item as Store;
				itemLogoImg.sprite = Utility.GetIcon("Icon/Store/" + item.GetID);
				titleItemTxt.text = LocalizationManager.GetTermTranslation("Store Item/" + item.GetID);
				// The description term is a format string. Its {0} receives the coin worth for
				// this item number, abbreviated by Utility.ToAbbreviation.
				infoItemTxt.text = string.Format(LocalizationManager.GetTermTranslation("Store Description/" + item.GetID), Utility.ToAbbreviation(StoreTablePresenter.Instance.GetWorthCoin(store.model.itemNumber)));
				titleText.text = LocalizationManager.GetTermTranslation("UI/POPUP_BUYCONFIRMATION_TITLE");
			}

			// Video and social-media costs show a label in place of a number. All other types show
			// GetCostAmount as plain, unabbreviated text.
			if (item.GetCostType == CostType.VIDEO_ADS)
			{
				costTxt.text = "Watch Video";
			}
			else if (item.GetCostType == CostType.LIKE_SOCIAL_MEDIA)
			{
				costTxt.text = LocalizationManager.GetTermTranslation("UI/MENU_STORE_SOCIALMEDIA");
			}
			else
			{
				costTxt.text = item.GetCostAmount.ToString();
			}

			CheckCostType(item.GetCostType);
		}

		/// <summary>
		/// This overload serves studio unlock, booster and skip purchases, and always shows the gem
		/// icon. Any type other than "Studio" or "Booster" falls through to the skip texts and
		/// sprite.
		/// </summary>
		public void Open(string type, double cost = 0)
		{
            gameObject.SetActive(true);

            gameObject.transform.DOScale(1.2f, 0.1f).OnComplete(() =>
			{
				gameObject.transform.DOScale(1.0f, 0.1f);
			});

			string titleItem, info, titlePopup;

			if (type == "Studio")
			{
				titleItem = LocalizationManager.GetTermTranslation("UI/POPUP_BUYCONFIRMATION_OPENSTUDIOTITLEITEM");
				info = LocalizationManager.GetTermTranslation("UI/POPUP_BUYCONFIRMATION_UNLOCKSTUDIO");
                titlePopup = LocalizationManager.GetTermTranslation("UI/POPUP_BUYCONFIRMATION_OPENSTUDIOTITLE");
				// The studio cost comes from Database.Studio[1].gemPrice, so the cost argument is
				// ignored for this type.
				costTxt.text = Utility.ToAbbreviation(Database.Studio[1].gemPrice);
				itemLogoImg.sprite = iconStudio;
			}
			else if (type == "Booster")
			{
				titleItem = LocalizationManager.GetTermTranslation("UI/POPUP_BUYCONFIRMATION_TITLEBOOSTERITEM");
				info = LocalizationManager.GetTermTranslation("UI/POPUP_BUYCONFIRMATION_BOOSTERINFO");
                titlePopup = LocalizationManager.GetTermTranslation("UI/POPUP_BUYCONFIRMATION_TITLEBOOSTER");
				costTxt.text = Utility.ToAbbreviation(cost);
				itemLogoImg.sprite = iconBooster;
			}
			else
			{
				titleItem = LocalizationManager.GetTermTranslation("UI/POPUP_SKIPCONFIRMATION_TITLESKIPITEM");
				info = LocalizationManager.GetTermTranslation("UI/POPUP_SKIPCONFIRMATION_SKIPINFO");
				titlePopup = LocalizationManager.GetTermTranslation("UI/POPUP_SKIPCONFIRMATION_TITLE");
				costTxt.text = Utility.ToAbbreviation(cost);
				itemLogoImg.sprite = iconSkip;
			}

			titleItemTxt.text = titleItem;
			infoItemTxt.text = info;
			titleText.text = titlePopup;
			CheckCostType(CostType.GEM);
		}

		/// <summary>
		/// At most one currency icon is shown. TROPHY and any unlisted type reach default and leave
		/// both icons as the previous call set them.
		/// </summary>
		public void CheckCostType(CostType costType)
		{
			switch (costType)
			{
				case CostType.GOLDEN_TICKET:
					goldenTicketIcon.SetActive(true);
					gemIcon.SetActive(false);
					break;
				case CostType.GEM:
					goldenTicketIcon.SetActive(false);
					gemIcon.SetActive(true);
					break;
				case CostType.VIDEO_ADS:
					goldenTicketIcon.SetActive(false);
					gemIcon.SetActive(false);
					break;
				case CostType.IAP:
					goldenTicketIcon.SetActive(false);
					gemIcon.SetActive(false);
					break;
				case CostType.LIKE_SOCIAL_MEDIA:
					goldenTicketIcon.SetActive(false);
					gemIcon.SetActive(false);
					break;
				default:
					break;
			}
		}

		public void Close()
		{
			gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			gameObject.SetActive(false);
		}
	}
}
