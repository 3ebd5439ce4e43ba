/*
 * Shows one cast slot in one of three mutually exclusive states by toggling three child panels:
 * unlocked with talent details, locked with a required level, or empty. Close hides the whole
 * slot, and each Open variant reactivates it before picking a panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;

namespace Belvovia
{
    public class FeaturingItemView : MonoBehaviour
    {
        public Featuring featuring;
        public Talent talent;
        public GameObject unlocked;
        public GameObject locked;
        public GameObject empty;

        //UNLOCKED
        public Image iconImg_unlocked;
        public Text nameTxt_unlocked;
        public Text clasTxt_unlocked;
        public Text levelTxt_unlocked;

        //LOCKED
        public Text levelRequiredLevelTxt_locked;

        /// <summary>
        /// The talent's icon, name, clas and level are copied once, so the texts do not follow
        /// later changes to those reactive values; talent must already be assigned.
        /// </summary>
        public void Open()
        {
            gameObject.SetActive(true);
            unlocked.SetActive(true);
            locked.SetActive(false);
            empty.SetActive(false);
            iconImg_unlocked.sprite = talent.icon.Value;
            nameTxt_unlocked.text = talent.name.Value;
            clasTxt_unlocked.text = talent.clas.Value;
            levelTxt_unlocked.text = talent.level.Value.ToString();
        }

        /// <summary>
        /// levelRequired is printed as is, e.g. 5 shows "5".
        /// </summary>
        public void Open(int levelRequired)
        {
            gameObject.SetActive(true);
            unlocked.SetActive(false);
            locked.SetActive(true);
            empty.SetActive(false);
            levelRequiredLevelTxt_locked.text = levelRequired.ToString();
        }

        public void OpenEmpty()
        {
            gameObject.SetActive(true);
            unlocked.SetActive(false);
            locked.SetActive(false);
            empty.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
