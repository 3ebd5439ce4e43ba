/*
 * Fills one trophy entry with its icon, localised name, copy count and perk text.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

namespace Belvovia
{
    public class TrophyItemView : MonoBehaviour
    {
        public TrophyModel trophyModel;
        public Image iconImg;
        public Text nameTxt;
        public Text descTxt;
        public Text multiplierText;

        PlayerPersistence playerPersistence
        {
            get
            {
                return PlayerPersistence.Instance;
            }
        }

        public void Open()
        {
            iconImg.sprite = Utility.GetIcon("Icon/Trophy/" + trophyModel.teamID);
            nameTxt.text = LocalizationManager.GetTermTranslation("Trophies Name/" + trophyModel.G2U_ID);
            multiplierText.text = "x" + trophyModel.count;

            // The perk amount is shown as a percent above 1, e.g. 1.25 gives +25% and 0.9 gives
            // -10%; G15 keeps up to fifteen significant digits, and the localised ability text
            // takes the result as its format argument.
            var percent = ((trophyModel.perkAmount - 1) / (double)1) * 100;
            string percentValue;

            if (percent > 0)
            {
                percentValue = "+" + percent.ToString("G15") + "%";
            }
            else
            {
                percentValue = percent.ToString("G15") + "%";
            }

            descTxt.text = string.Format(LocalizationManager.GetTermTranslation("Abilities/" + trophyModel.perkType), percentValue);

        }

        public void Close()
        {
        }

        void OnDestroy()
        {
            Close();
        }
    }
}
