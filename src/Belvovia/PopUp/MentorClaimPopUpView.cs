/*
 * Fills and animates the mentor reward popup from a Mentor's data. It sets the icon, the reward
 * sprite and amount, and localized title and info texts looked up by the mentor's G2U_ID.
 * Initialize sets half scale, hides the popup and sets the claim caption. Open pops it to 1.2 and
 * then 1.0, and Close resets it to half scale.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia.PopUp
{
	public class MentorClaimPopUpView : MonoBehaviour
	{
		public Image mentorImage;
		public Image rewardImage;

		public Sprite coin;
		public Sprite gem;
		public Sprite starPoint;

		public Text giftTitleTxt;
		public Text infoTxt;
		public Text rewardAmountTxt;
		public Text rewardTitleTxt;
		public Text claimTitle;

		public Button ClaimBtn;

		public void Initialize()
		{
			gameObject.transform.localScale = new Vector3 (0.5f, 0.5f, 0.5f);
			gameObject.SetActive(false);

			claimTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("Extra/CLAIM");
		}

		public void Open(Mentor mentor)
		{
			mentorImage.sprite = Utility.GetIcon("MentorPopUp/" + mentor.mentor.G2U_ID);

		
			mentorImage.SetNativeSize();

			rewardAmountTxt.text = mentor.mentor.rewardBase.ToString();
			if(mentor.mentor.claimType == RewardTypes.COIN)
			{
				rewardImage.sprite = coin;
				// For coins, the raw rewardBase is replaced by its abbreviated coin worth from the
				// store table. Gems and points show rewardBase as it is. Any other type keeps
				// whatever sprite was shown before.
				rewardAmountTxt.text = Utility.ToAbbreviation(StoreTablePresenter.Instance.GetWorthCoin(mentor.mentor.rewardBase), false);
			}
			else if(mentor.mentor.claimType == RewardTypes.GEMS)
			{
				rewardImage.sprite = gem;
			}
			else if(mentor.mentor.claimType == RewardTypes.POINT)
			{
				rewardImage.sprite = starPoint;
			}
			rewardImage.SetNativeSize();


			giftTitleTxt.text = I2.Loc.LocalizationManager.GetTermTranslation("Mentor Claim Title/"+mentor.mentor.G2U_ID);
			rewardTitleTxt.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/POPUP_MENTORCLAIM_REWARDTITLE");
			// The format argument is rewardAmountTxt.text, so the amount must be set above before
			// this line.
			infoTxt.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("Mentor Claim Info/"+mentor.mentor.G2U_ID),rewardAmountTxt.text);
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
