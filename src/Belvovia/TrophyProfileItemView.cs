/*
 * Shows one trophy team's row in the profile, hidden while count is 0.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia
{
    public class TrophyProfileItemView : MonoBehaviour
    {
        public Image iconImg;
        public Text nameTxt;
        public Text descTxt;
        public Text countTxt;
        public int count;
        public double perkAmount;
        public string perkType;

        public void Initialize(TrophiesTeamModel model)
        {
            iconImg.sprite = Utility.GetIcon("Icon/Trophy/" + model.G2U_ID);
            nameTxt.text = model.name;
        }

        public void Open()
        {
            // count, perkAmount and perkType are filled by the presenter before Open is called.
            if (count > 0)
            {
                countTxt.text = "x" + count.ToString();

                // perkAmount is a sum over count trophies, so subtracting count leaves the total
                // percent gain, e.g. two trophies of 1.1 and 1.2 sum to 2.3 and show +30%.
                var percent = ((perkAmount - count) / (double)1) * 100;
                string percentValue;

                if (percent > 0)
                {
                    percentValue = "+" + percent.ToString("G15") + "%";
                }
                else
                {
                    percentValue = percent.ToString("G15") + "%";
                }

                descTxt.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("Abilities/" + perkType), percentValue);
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }

        }
    }
}
