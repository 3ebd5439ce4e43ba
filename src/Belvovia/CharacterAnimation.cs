/*
 * Drives a Spine character that sits either at a regular spot or at a studio spot and plays an
 * "action" animation after random idle pauses. Pauses last 1.5 to 3.5 seconds in a studio and 10
 * to 30 seconds elsewhere. Each timed action runs under the tag "ActionDelay", and every restart
 * kills the pending one, so only one timer is active. ForceToAction runs under a separate "action"
 * tag and triples playback speed for half a second. Either SkeletonAnimation or SkeletonGraphic
 * may drive the character: Action uses anim when it is present and animGraphic otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using MovementEffects;
using Spine.Unity;

namespace Belvovia
{
    public class CharacterAnimation : MonoBehaviour
    {
        public SkeletonAnimation anim;
        public SkeletonGraphic animGraphic;
        public SpotView spot;
        public SpotView spotStudio;
        public GameObject HireEffect;

        Coroutine coroutine;
        Tween tween;

        void Awake()
        {
            anim = GetComponent<SkeletonAnimation>();
            animGraphic = GetComponent<SkeletonGraphic>();
        }

        void Start()
        {
            // The first pause uses the short studio range even when the character starts at a
            // regular spot. Later pauses are chosen in Action.
            Timing.RunCoroutine(ActionDelayed(RandomDelayStudio()), "ActionDelay");
        }

        public void ChangeSkin(string skin)
        {
            anim.skeleton.SetSkin(skin);
        }

        /// <summary>
        /// While the character is in a studio it only records the spot and its back-link.
        /// BackFromStudio moves it there later.
        /// </summary>
        public void ChangeSpot(SpotView spot)
        {
            this.spot = spot;
            spot.character = this;
            if (spotStudio == null)
            {
                this.transform.SetParent(spot.transform);
                this.transform.localPosition = Vector3.zero;
                this.transform.localScale = new Vector3(1, 1, 1);
            }
        }
        void ChangeSpotToStudio(SpotView spot)
        {
            spotStudio = spot;
            spotStudio.character = this;
            this.transform.SetParent(spot.transform);
            this.transform.localPosition = Vector3.zero;
            this.transform.localScale = new Vector3(1, 1, 1);
        }

        public void CharacterJump()
        {
            if (tween != null)
                tween.Kill();

            this.transform.localPosition = Vector3.zero;
            // The character is reset to the origin so the jump always lands there. Height 0.5, one
            // bounce, duration picked between 1.7 and 2.3 seconds.
            tween = this.transform.DOLocalJump(Vector3.zero, 0.5f, 1, UnityEngine.Random.Range(1.7f, 2.3f)).SetEase(Ease.OutBounce);
        }

        public void GotoStudio(int studioNumber)
        {
            ChangeSpotToStudio(StudioPresenter.Instance.CheckStudioSpot(studioNumber));
            Timing.KillCoroutines("ActionDelay");
            Timing.RunCoroutine(ActionDelayed(RandomDelayStudio()), "ActionDelay");
        }

        public void GotoStudio(SpotView spot)
        {
            ChangeSpotToStudio(spot);
            Timing.KillCoroutines("ActionDelay");
            Timing.RunCoroutine(ActionDelayed(RandomDelayStudio()), "ActionDelay");
        }

        /// <summary>
        /// Clears the studio spot's link before calling ChangeSpot, because ChangeSpot reparents
        /// only when spotStudio is null.
        /// </summary>
        public void BackFromStudio()
        {
            if (spotStudio != null)
            {
                spotStudio.character = null;
                spotStudio = null;
            }
            ChangeSpot(spot);
            TapAnywherePresenter.onTapE -= ForceToAction;
        }

        public void Action()
        {
            Timing.KillCoroutines("ActionDelay");

            if (anim != null)
            {
                anim.state.TimeScale = 1f;
                // Only an idle character switches to "action". The queued idle then follows the
                // action, so it plays once before idling again.
                if (anim.AnimationName == "idle")
                {
                    anim.state.SetAnimation(0, "action", true);
                    anim.state.AddAnimation(0, "idle", true, 0f);
                }
            }
            else
            {
                animGraphic.timeScale = 1f;
                if (animGraphic.startingAnimation == "idle")
                {
                    animGraphic.AnimationState.SetAnimation(0, "action", true);
                    animGraphic.AnimationState.AddAnimation(0, "idle", true, 0f);
                }
            }

            // Reschedules itself, which keeps the loop going until another tag kill.
            Timing.RunCoroutine(ActionDelayed(spotStudio == null ? RandomDelayAnywhere() : RandomDelayStudio()), "ActionDelay");
        }

        IEnumerator<float> ActionDelayed(float wait)
        {
            yield return Timing.WaitForSeconds(wait);
            Action();
        }

        public void ForceToAction()
        {
            Timing.KillCoroutines("action");

            // Uses anim only, so it expects the SkeletonAnimation variant. Any earlier speed-reset
            // timer is killed so the 0.5-second window restarts.
            anim.state.TimeScale = 3f;
            if (anim.AnimationName == "idle")
            {
                anim.state.SetAnimation(0, "action", true);
                anim.state.AddAnimation(0, "idle", true, 0f);
            }

            Timing.RunCoroutine(forceToAction(), "action");
        }

        IEnumerator<float> forceToAction()
        {
            yield return Timing.WaitForSeconds(.5f);
            anim.state.TimeScale = 1f;
        }

        private float RandomDelayAnywhere()
        {
            return UnityEngine.Random.Range(10f, 30f);
        }
        private float RandomDelayStudio()
        {
            return UnityEngine.Random.Range(1.5f, 3.5f);
        }

        /// <summary>
        /// Speech goes to the studio spot first, then to the regular spot. If neither is set it is
        /// dropped.
        /// </summary>
        public void BubbleText(string text)
        {
            if (spotStudio != null)
            {
                spotStudio.WriteBubble(text);
            }
            else if (spot != null)
            {
                spot.WriteBubble(text);
            }
        }
    }
}
