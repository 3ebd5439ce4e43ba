/*
 * Shows the bundle circle button and cycles its animator while it is visible: 30 seconds after
 * Open it plays "Idle", then 300 seconds later "OfflineCoin_Idle", and the cycle repeats. Every
 * coroutine in the cycle carries the tag "CircleAnim", so Close stops the whole cycle with one
 * call before hiding the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using UnityEngine.UI;
using MovementEffects;

namespace Belvovia
{
    public class BundleCircleView : MonoBehaviour
    {
        public Button Claim;
        public Image progressCircle;
        public Animator anim;

        public void Initialize()
        {
            // The circle starts hidden. Bundle opens it from CheckIfExpired once the countdown is
            // running.
            this.gameObject.SetActive(false);
        }
        public void Open()
        {
            this.gameObject.SetActive(true);
            Timing.RunCoroutine(stopAnimation(),"CircleAnim");
        }

        IEnumerator<float> stopAnimation()
        {
            yield return Timing.WaitForSeconds(30f);
            anim.Play("Idle");
            Timing.RunCoroutine(startAnimation(),"CircleAnim");
        }
        IEnumerator<float> startAnimation()
        {
            yield return Timing.WaitForSeconds(300f);
            anim.Play("OfflineCoin_Idle");
            Timing.RunCoroutine(stopAnimation(),"CircleAnim");
        }

        public void Close()
        {
            Timing.KillCoroutines("CircleAnim");
            this.gameObject.SetActive(false);
        }
    }
}
