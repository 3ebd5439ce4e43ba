/*
 * Profile detail panel: Initialize localizes four titles, records ItemViewList's starting y and
 * hides. Open slides to x 0, positions the list and shows the player name; Close slides to x -900
 * and deactivates on completion. One tracked tween is killed before each slide so a pending close
 * cannot hide a reopened panel.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace Belvovia
{
    public class ProfileDetailView : MonoBehaviour
    {
        public Text titleText;
        public Text revenueTitleText;
        public Text levelTitleText;
        public Text directorDetailText;
        public Button previousBtn;
        public Text RevenueText;
        public Text NameText;
        public Text levelText;
        Transform myTransform;
        public Transform ItemViewList;
        float OriginalPosY;

        Tween tween;

        public void Initialize()
        {
            this.myTransform = transform;
            titleText.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/SIDEPANEL_PROFILEDETAIL_TITLE");
            revenueTitleText.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/SIDEPANEL_PROFILEDETAIL_REVENUE");
            levelTitleText.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/SIDEPANEL_PROFILEDETAIL_LEVEL");
            directorDetailText.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/SIDEPANEL_PROFILEDETAIL_DIRECTORDETAIL");

            // Saved once so later Opens offset from a fixed base, not from wherever the list was
            // left.
            this.OriginalPosY = ItemViewList.localPosition.y;
            this.gameObject.SetActive(false);
        }

        public void Open(int index, float gap)
        {
            if (this.tween != null) this.tween.Kill();
            this.tween = GetComponent<RectTransform>().DOAnchorPosX(0, 0.5f);
            // For an index above 7 the list is shifted up by (index - 4) rows: index 10 with gap
            // 100 gives y = OriginalPosY + 600. Indices 0 to 7 reset it to the base.
            if (index > 7)
            {
                index -= 4;
                ItemViewList.transform.localPosition = new Vector3(ItemViewList.transform.localPosition.x, this.OriginalPosY + gap * index, ItemViewList.transform.localPosition.z);
            }
            else
            {
                ItemViewList.transform.localPosition = new Vector3(ItemViewList.transform.localPosition.x, this.OriginalPosY, ItemViewList.transform.localPosition.z);
            }
            // Read on every open, so a renamed player shows up on the next open.
            NameText.text = PlayerPersistence.Instance.name.Value;
            this.gameObject.SetActive(true);
        }

        public void Close()
        {
            if (this.tween != null) this.tween.Kill();

            // Deactivation waits for the slide; if Open kills this tween first, its OnComplete
            // does not run.
            this.tween = GetComponent<RectTransform>().DOAnchorPosX(-900, 0.5f).OnComplete(UnactiveMenu);
        }

        void UnactiveMenu()
        {
            this.gameObject.SetActive(false);
        }

        public GameObject GameObject()
        {
            return gameObject;
        }

    }
}
