/*
 * Shows a secret item's icon, localized title and description, and a line describing its perk.
 * Initialize only hides the object; Open fills the fields from a SecretItemsModel and activates
 * it; Close hides it again.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
namespace Belvovia.PopUp
{
    public class SecretItemPopUpView : MonoBehaviour
    {
        public Image SecretItemIcon;

        public Text Title;
        public Text Info;
        public Text PerkInfo;

        public Button OkBtn;
        public Button shareBtn;

        public void Initialize()
        {
            gameObject.SetActive(false);
        }

        public void Open(SecretItemsModel model)
        {
            SecretItemIcon.sprite = Utility.GetIcon("Secret Items Display/" + model.G2U_ID);
            Title.text = LocalizationManager.GetTermTranslation("Secret Item Title/" + model.G2U_ID);
            Info.text = LocalizationManager.GetTermTranslation("Secret Item Desc/" + model.G2U_ID);

            // Converts the multiplier to a percent change: 1.125 gives 12.5, printed as "+12.5%".
            // G15 keeps up to 15 significant digits instead of rounding to whole numbers.
            double modelPercentageAmount = ((model.perkAmount - 1) / 1 * 100);
            string percentage;
            if (modelPercentageAmount > 0)
            {
                percentage = "+" + modelPercentageAmount.ToString("G15") + "%";
            }
            else
            {
                percentage = modelPercentageAmount.ToString("G15") + "%";
            }

            // Untargeted perks use the "Abilities/" term with only the percentage.
            if (model.perkTargetID == string.Empty || model.perkType == PerkType.ALL_INCOME || model.perkTargetID == "all")
            {
                PerkInfo.text = string.Format(LocalizationManager.GetTermTranslation("Abilities/" + model.perkType), percentage);
            }
            else
            {
                if (model.perkType == PerkType.TV_COST || model.perkType == PerkType.PROD_USER_FEEDBACK || model.perkType == PerkType.TV_TIME)
                {
                    // TV show perks name the first show whose G2U_ID matches perkTargetID.
                    PerkInfo.text = string.Format(LocalizationManager.GetTermTranslation("Abilities Single/" + model.perkType), percentage, System.Array.Find(Database.TVShow.ToArray(), w => w.G2U_ID == model.perkTargetID).showName);
                }
                else if (model.perkType == PerkType.GENRE_MULT)
                {
                    PerkInfo.text = string.Format(LocalizationManager.GetTermTranslation("Abilities Single/" + model.perkType),percentage, System.Array.Find(Database.Genre.ToArray(), w => w.G2U_ID == model.perkTargetID).genreName);
                }
                else if (model.perkType == PerkType.TALENT_YIELD || model.perkType == PerkType.TALENT_COST)
                {
                    // Talent perks name the localized talent class. A targeted perk type outside
                    // these branches leaves PerkInfo with whatever text it already held.
                    PerkInfo.text = string.Format(LocalizationManager.GetTermTranslation("Abilities Single/" + model.perkType), percentage, LocalizationManager.GetTermTranslation("Talent Class/" + model.perkTargetID));
                }
            }

            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
