using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using Spine.Unity;

namespace Belvovia.Bonus
{
    public class BonusBoxView : MonoBehaviour
    {
        public SkeletonAnimation anim;
        public GameObject cantPress;

        // Methods
        public void Initialize()
        {
            gameObject.SetActive(false);
        }

        public void Begin(float pos, BonusType type, System.Action callback, bool ads = false)
        {
            gameObject.SetActive(true);
            this.transform.localPosition = new Vector3(pos, this.transform.localPosition.y, this.transform.localPosition.z);
            anim.state.SetAnimation(0, "open box", false);

            Timing.RunCoroutine(DoneOpening(callback));
        }

        private void End()
        {
            gameObject.SetActive(false);
        }

        private IEnumerator<float> DoneOpening(System.Action callback)
        {
            yield return Timing.WaitForSeconds(0.5f);

            if (callback != null)
                callback();

            yield return Timing.WaitForSeconds(2f);

            End();
        }
    }
}
