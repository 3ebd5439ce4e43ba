/*
 * Fills and shows the secret item card, whose name, description and icon are each looked up by the
 * model's G2U_ID.
 */
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;

namespace Belvovia
{
    public class SecretItemSideProfileView : MonoBehaviour
    {
        public Text HiddenItemName;
        public Text perkInfo;
        public Text DescText;
        public Image Icon;
        public Button PrevButton;

        public void Initialize()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The item is filled in before activation, then the card slides to x = 0 over 0.3 s. Close
        /// only deactivates the card and does not move it back.
        /// </summary>
        public void Open(SecretMovieModel model)
        {
            ChangeItem(model);
            gameObject.SetActive(true);
            GetComponent<RectTransform>().DOAnchorPosX(0f, 0.3f);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }

        public void ChangeItem(SecretMovieModel model)
        {
            // All three keys share the id; for example, an id X gives Secret Item Title/X, Secret
            // Item Desc/X and Secret Items Display/X.
            HiddenItemName.text = I2.Loc.LocalizationManager.GetTermTranslation("Secret Item Title/" + model.G2U_ID);
            DescText.text = I2.Loc.LocalizationManager.GetTermTranslation("Secret Item Desc/" + model.G2U_ID);
            Icon.sprite = Utility.GetIcon("Secret Items Display/" + model.G2U_ID);
        }
    }

}
