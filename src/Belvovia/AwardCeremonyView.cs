using UnityEngine;
using UnityEngine.UI;
using MovementEffects;
using System.Collections.Generic;
using Spine.Unity;

namespace Belvovia
{
    public class AwardCeremonyView : MonoBehaviour
    {
        public Animator swipeup;
        public Animator trophyAnimation;
        public Animator idle;

        public GameObject FinishRewardButton;
        public AwardCeremonySwipe SwipeBtn;

        public Text SwipeUpText;
        public SkeletonGraphic jimi;
        public System.Action callback;
        public Image TrophyImg;
        public AudioClip AnnouncerFX;

        public void Animate(string IconID, System.Action Callback = null)
        {
            TrophyImg.sprite = Utility.GetIcon("Trophy Display/" + IconID);

            SwipeUpText.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/ANIMATION_ANNOUNCER_SWIPE_INFO");

            Timing.RunCoroutine(animate(Callback), "trophyAnim");
        }

        IEnumerator<float> animate(System.Action Callback)
        {
            callback = Callback;
            SwipeUpText.gameObject.SetActive(false);
            swipeup.gameObject.SetActive(false);
            jimi.AnimationState.SetAnimation(0, "action", false);
            SoundEffect.Instance.PlaySound(AnnouncerFX);

            yield return Timing.WaitForSeconds(3.3f);

            trophyAnimation.gameObject.SetActive(true);

            yield return Timing.WaitForSeconds(0.75f);

            idle.gameObject.SetActive(true);
            FinishRewardButton.SetActive(true);

            yield return Timing.WaitForSeconds(idle.GetCurrentAnimatorStateInfo(0).length);

            trophyAnimation.gameObject.SetActive(false);
            idle.gameObject.SetActive(false);
            gameObject.SetActive(false);
            FinishReward();
        }

        public void FinishReward()
        {
            if (callback != null)
                callback();
        }
    }
}
