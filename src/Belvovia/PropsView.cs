/*
 * One unlockable decoration, optionally tied to a building button and a street transition. Open
 * shows it and fires its Spawn trigger. PopUp reveals a still-locked decoration in one of three
 * ways: through a street animation, by opening it directly, or by showing its page animation and
 * then its building button.
 */
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using Spine.Unity;
using UnityEngine;

namespace Belvovia
{
    public class PropsView : MonoBehaviour
    {
        public GameObject BuildingButton;
        public GameObject pageAnim;
        public Animator anim;
        public StreetView streetView;
        public bool isUnlock;

        public void Open()
        {
            this.gameObject.SetActive(true);
            this.isUnlock = true;
            if (this.anim != null)
            {
                this.gameObject.SetActive(true);
                this.anim.SetTrigger("Spawn");
            }
        }

        public void PopUp()
        {
            // isUnlock changes only through Open, so the street-transition and building-button
            // branches leave the decoration counted as locked.
            if(this.BuildingButton == null)
            {
                if (!this.isUnlock)
                {
                    if(this.streetView != null)
                    {
                        this.streetView.OnPlayTransition();
                    }
                    else
                    {
                        Open();
                    }
                }
            }
            else
            {
                if (!isUnlock)
                {
                    Timing.RunCoroutine(PageButtonAnimation());
                }
            }
        }

        IEnumerator<float> PageButtonAnimation()
        {
            pageAnim.SetActive(true);
            // A Timing coroutine, so the button appears 0.1 s after the page animation.
            yield return Timing.WaitForSeconds(.1f);
            BuildingButton.SetActive(true);
        }

        public void Close()
        {
            if (this.BuildingButton != null)
            {
                this.BuildingButton.SetActive(false);
            }
            // Close hides the building button too, so a later PopUp has to show it again.
            this.gameObject.SetActive(false);
        }

        public void CountSpineAnimation()
        {
        }
    }
}
