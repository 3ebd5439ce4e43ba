/*
 * Plays the lootbox opening animation for a set of booster cards and then runs a completion
 * callback. Animate fills each card image from its team icon and localizes the swipe hint. It then
 * starts a coroutine that stores the callback, hides the hint, the effect and the finish button,
 * plays the "action" state and starts a five-second timer. The finish button reappears after 2.6
 * seconds. When the timer ends, the view deactivates itself and FinishReward runs the stored
 * callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using MovementEffects;

namespace Belvovia
{
    public class LootboxOpeningView : MonoBehaviour
    {
        public Animator lootBoxOpening;
        public GameObject swipeUpEffect;
        public LootboxOpeningSwipe SwipeBtn;
        public Text SwipeUpText;

        public System.Action callback;

        public Image[] cardImage;
        public Image[] rarityBackground;
        public Button finishAnimBtn;

        public void Animate(BoosterModel[] booster, System.Action Callback = null)
        {
            // cardImage must have at least as many entries as the booster array has elements.
            for(int i = 0; i < booster.Length; i++)
            {
                cardImage[i].sprite = Utility.GetIcon("Item Display/" + booster[i].boosterTeam);
            }
            SwipeUpText.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/ANIMATION_LOOTBOX_SWIPE_INFO");
            Timing.RunCoroutine(animate(Callback), "boosterAnim");
        }

        IEnumerator<float> animate(System.Action Callback)
        {
            callback = Callback;
            finishAnimBtn.gameObject.SetActive(false);
            SwipeUpText.gameObject.SetActive(false);
            swipeUpEffect.SetActive(false);
            lootBoxOpening.Play("action");
            Timing.RunCoroutine(waitForFinish(), "boosterAnim");
            yield return Timing.WaitForSeconds(2.6f);
            finishAnimBtn.gameObject.SetActive(true);
        }

        IEnumerator<float> waitForFinish()
        {
            yield return Timing.WaitForSeconds(5);
            finishAnimBtn.gameObject.SetActive(false);
            gameObject.SetActive(false);
            FinishReward();
        }

        /// <summary>
        /// Also callable directly, for example from the finish button; the callback stays stored,
        /// so each call runs it again.
        /// </summary>
        public void FinishReward()
        {
            if (callback != null)
            {
                callback();
            }
        }
    }
}
