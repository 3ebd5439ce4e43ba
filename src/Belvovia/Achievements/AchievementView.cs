/*
 * Slides the achievements panel in and out, holds the item views, and animates gem rewards flying
 * toward a diamond toast. Open and Close kill the running slide tween before they start a new one,
 * so the last call decides where the panel ends up. Close deactivates the panel only when its
 * slide finishes. AnimateGem spreads an amount over at most five gem objects and restarts a
 * three-second coroutine, which removes the blocking panel and hides the toast after the most
 * recent call.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using MovementEffects;
using System;
using DG.Tweening;

namespace Belvovia.Achievements
{
    public class AchievementView : MonoBehaviour
    {
        public List<AchievementItemView> views = new List<AchievementItemView>();

        public Transform itemViewList;
        public Text titleText;
        public Text googleAchievementTitle;
        public Button previousBtn;
        public Button GoogleAchievementBtn;
        public Text googlePlayLoginStatusText;
        public Text googlePlayBtnText;

        Transform myTransform;

        public Transform DiamondToast;
        public Color LoginBtnColor;
        public Color LogoutBtnColor;
        public AchievementGem[] Gem;
        public Text diamondToastText;
        public Image iconAchievement;
        public Sprite googleAch;
        public Sprite iosAch;
        public GameObject CannotSkipPanel;

        private DG.Tweening.Tween diamondTween;
        private DG.Tweening.Tween tween;

        /// <summary>
        /// Called by the presenter before any AddView. It sets the fixed localized titles and
        /// leaves the panel and its blocking panel hidden.
        /// </summary>
        public void Initialize()
        {
            myTransform = transform;

            titleText.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/SIDEPANEL_ACHIEVEMENTDETAIL_TITLE");
            googleAchievementTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/SIDEPANEL_ACHIEVEMENTDETAIL_GOOGLEACHIEVEMENT");

            iconAchievement.sprite = googleAch;

            CannotSkipPanel.SetActive(false);
            gameObject.SetActive(false);
        }

        public void Open()
        {
            // Killing the tween stops a close slide that is still running from calling
            // UnactiveMenu and hiding the panel after it has been reopened.
            if(tween != null)
                tween.Kill();
            tween = GetComponent<RectTransform>().DOAnchorPosX(0, 0.5f);
            for(int i = 0; i < views.Count; i++)
            {
                views[i].Open();
            }
            // The toast always starts out of view when the panel opens.
            CloseToast();
            gameObject.SetActive(true);
            GlobalGameEvent.OnUIButtonOrderChanged(UITrack.uiAchievement);
        }

        public void Close()
        {
            if(tween != null)
                tween.Kill();
            // Slides out to x = -900 and deactivates the panel when the slide completes. It also
            // stops any coroutine tagged "closetoast" before it hides the toast.
            tween = GetComponent<RectTransform>().DOAnchorPosX(-900, 0.5f).OnComplete(UnactiveMenu);
            Timing.KillCoroutines("closetoast");
            CloseToast();
        }

        void UnactiveMenu()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The number of gems shown is capped at five. When the rounded amount is over five, each
        /// of the first four gems carries floor(amount / 5) and the fifth carries the remainder.
        /// For 23, leftover is 4, so the gems carry 4, 4, 4, 4 and 23 - 16 = 7. For 5.6 the cap is
        /// 5 and the amount rounds to 6, so the gems carry 1, 1, 1, 1 and 2. For 3, three gems
        /// carry 1 each.
        /// </summary>
        public void AnimateGem(double amount, Transform parent, string id)
        {
            CannotSkipPanel.SetActive(true);
            double myAmount = amount;
            if(amount > 5)
                myAmount = 5;
            double c = 1;

            amount = Math.Round((float)amount);

            double leftover = Math.Floor((float)(amount / (float)myAmount));

            // Restarting the tagged coroutine makes the three-second delay count from the latest
            // reward rather than the first one.
            Timing.KillCoroutines("closeachievementgem");
            Timing.RunCoroutine(finishAnimateGem(), "closeachievementgem");

            for(var i = 0; i < Gem.Length; i++)
            {
                if(c > myAmount)
                    break;

                // A gem can be used only if it is inactive and back under its home parent. Busy
                // gems are skipped without advancing c, so c counts only the gems that were
                // actually launched.
                if(!Gem[i].gameObject.activeInHierarchy && Gem[i].transform.parent == Gem[i].myParent)
                {
                    double gemAmount;
                    if(amount > 5)
                    {
                        if(c == myAmount)
                        {
                            gemAmount = amount - (leftover * (myAmount - 1));
                        }
                        else
                        {
                            gemAmount = leftover;
                        }
                    }
                    else
                    {
                        gemAmount = 1;
                    }

                    Gem[i].AnimateGem(gemAmount, parent, DiamondToast, id);
                }
                else
                    continue;

                c++;
            }
        }

        IEnumerator<float> finishAnimateGem()
        {
            // Once the last animation has had three seconds, input is unblocked and the toast
            // slides away.
            yield return Timing.WaitForSeconds(3);
            CannotSkipPanel.SetActive(false);
            CloseToast();
        }

        public void OpenToast()
        {
            if(diamondTween != null)
                diamondTween.Kill();
            diamondTween = DiamondToast.DOLocalMoveY(884.9f, 0.2f);
        }

        public void CloseToast()
        {
            diamondTween = DiamondToast.DOLocalMoveY(1200f, 0.2f);
        }

        /// <summary>
        /// worldPositionStays is false, so the item takes the list's layout rather than keeping its
        /// world position. The item view is also linked to its achievement here.
        /// </summary>
        public void AddView(AchievementItemView view, Achievement achievement)
        {
            views.Add(view);
            view.transform.SetParent(itemViewList, false);
            view.achievement = achievement;
        }
    }
}
