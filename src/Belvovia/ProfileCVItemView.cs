/*
 * One row in the director level list, bound to a DirectorLevelModel through unlock. Initialize
 * fills the localized names and one icon across the locked, unlocked and next-level states, and
 * copies the level text already placed in level_locked. A badge counter is kept under notifKey:
 * loadCountNotif reads the saved count, and each change to notifCount toggles the badge, asks
 * CVNotifPresenter to recount and saves the count. Lock, Unlock and NextLevelUnlock switch which
 * state object is visible.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Belvovia
{
    public class ProfileCVItemView : MonoBehaviour
    {
        public GameObject locked;
        public GameObject unlocked;
        public GameObject nextLevel;
        public GameObject notification;
        public Text level_locked;
        public Text level_unlocked;
        public Text level_next;
        public Image iconImg_unlocked;
        public Image iconImg_nextlevel;
        public Image iconImg_locked;
        public Text nameTxt;
        public Text nextLevelNameText;
        public Text lockedNameTxt;
        public DirectorLevelModel unlock;
        public string notifKey;

        public IntReactiveProperty notifCount = new IntReactiveProperty(0);

        public void Initialize()
        {

            // For coin, gems, point and ticket rewards the translated title is a format string
            // given amount as {0}; other types use the title as is.
            if (unlock.RewardType == RewardTypes.COIN || unlock.RewardType == RewardTypes.GEMS || unlock.RewardType == RewardTypes.POINT || unlock.RewardType == RewardTypes.TICKET)
            {
                var name = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("Director Level Title/" + unlock.G2U_ID), this.unlock.amount);
                lockedNameTxt.text = name;
                nextLevelNameText.text = nameTxt.text = name;
            }
            else
            {
                nextLevelNameText.text = nameTxt.text = I2.Loc.LocalizationManager.GetTermTranslation("Director Level Title/" + unlock.G2U_ID);
                lockedNameTxt.text = I2.Loc.LocalizationManager.GetTermTranslation("Director Level Title/" + unlock.G2U_ID);
            }

            iconImg_nextlevel.sprite = iconImg_locked.sprite = iconImg_unlocked.sprite = Utility.GetIcon("Icon/Director/" + unlock.G2U_ID);

            // level_locked must be filled before Initialize; ProfileDetailPresenter sets it just
            // before calling this.
            level_unlocked.text = level_next.text = level_locked.text;

            loadCountNotif();

            // A UniRx ReactiveProperty emits its current value on subscribe, so CheckNotif runs
            // once immediately; the subscription ends when this object is destroyed.
            notifCount.TakeUntilDestroy(gameObject).Subscribe(_ =>
            {
                CheckNotif();
            });
        }

        public void CheckNotif()
        {
            // Rows with no badge object do nothing here: no recount and no save.
            if (this.notification != null)
            {
                if (this.notifCount.Value > 0)
                {
                    this.notification.SetActive(true);
                }
                else
                {
                    this.notification.SetActive(false);
                }
                CVNotifPresenter.Instance.CheckNotif();
                Persistence.SaveToString(this.notifCount.Value, this.notifKey);
            }
        }

        public void loadCountNotif()
        {
            // The saved count is loaded only for rows with a badge and an existing key; otherwise
            // notifCount keeps its current value (0 when new).
            if (this.notification != null && Persistence.Exists(this.notifKey))
            {
                notifCount.Value = Utility.ObjectConversion<int>(Persistence.LoadObject(this.notifKey));
            }

        }

        public void Unlock()
        {
            nextLevel.SetActive(false);
            unlocked.SetActive(true);
            locked.SetActive(false);
        }

        public void Lock()
        {
            unlocked.SetActive(false);
            nextLevel.SetActive(false);
            locked.SetActive(true);
        }

        /// <summary>
        /// Leaves the unlocked object as it was.
        /// </summary>
        public void NextLevelUnlock()
        {
            locked.SetActive(false);
            nextLevel.SetActive(true);
        }
    }
}
