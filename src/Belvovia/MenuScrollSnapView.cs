/*
 * Slides the menu panel up and down with DOTween. OpenMenu activates the panel and stops any
 * running slide. On the first open only, it resizes the panel for tall screens and passes the
 * height to the toast and tutorial container, then tweens the anchored Y to 0. CloseMenu tweens
 * the panel down by its own height and deactivates it when the tween completes.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia
{
	public class MenuScrollSnapView : MonoBehaviour {

        public RectTransform container;
        public RectTransform tutorialContainer;
        private Transform myTransform;
        private RectTransform rectT;
        private float startPos;
        /// <summary>
        /// The one slide in progress; it is killed before a new one starts so the two don't fight.
        /// </summary>
        private Tween tween;
        public ToastItemView toastItem;
        /// <summary>
        /// Guards the one-time sizing; repeating it would multiply the height again on every open.
        /// </summary>
        private bool isSet = false;
		private void Awake () {
		    
            myTransform = transform;
            rectT = myTransform.GetComponent<RectTransform>();
		}

        public void Initialize() {
            gameObject.SetActive(true);
        }

        /// <summary>
        /// Each call multiplies the current height, so repeated calls compound the scale.
        /// </summary>
        public void SetScaleAndPos(float scale)
        { 
            rectT.anchoredPosition     = new Vector2(rectT.anchoredPosition.x, 0);
            startPos = myTransform.localPosition.y;

            rectT.sizeDelta = new Vector2(rectT.sizeDelta.x, rectT.sizeDelta.y * scale);
        }

        public void OpenMenu() {
            gameObject.SetActive(true);
            // Kill(false) stops the tween without completing it, so an interrupted close never
            // runs UnactiveMenu.
            if(tween != null)
                tween.Kill(false);

            if(!isSet)
            {
                rectT.anchoredPosition     = new Vector2(rectT.anchoredPosition.x, 0);
                startPos = myTransform.localPosition.y;
                // Applies only when the screen is taller than 1:2. For example, 1080x2340 gives a
                // ratio of about 0.46, a height of 2340, and a factor of 2340/1920 ≈ 1.22 applied
                // to the panel height.
                if (((float)Screen.width /  (float) Screen.height) < 0.5f) {
                    float height = (float) Screen.height / (float)Screen.width * 1080;
                    float difference = height/1920;

                    rectT.sizeDelta = new Vector2(rectT.sizeDelta.x, rectT.sizeDelta.y * difference);
                }

                toastItem.SetMenuHeight(rectT.sizeDelta.y);
                tutorialContainer.sizeDelta = new Vector2(tutorialContainer.sizeDelta.x, rectT.sizeDelta.y);
                isSet = true;
            }
            tween = rectT.DOAnchorPosY(0, 0.2f);
        }
        private IEnumerator PlayOpenMenu() {
            yield return new WaitForEndOfFrame();
            if(tween != null)
                tween.Kill(false);
            tween = myTransform.DOLocalMoveY(-435.5f, 0.2f);
        }

        public void CloseMenu() {
            if(tween != null)
                tween.Kill(false);
            // Ends one panel height below the anchor, then deactivates the panel.
            tween = rectT.DOAnchorPosY(-rectT.sizeDelta.y, 0.4f).OnComplete(UnactiveMenu);
        }
        private IEnumerator PlayCloseMenu() {
            yield return new WaitForEndOfFrame();
            tween = myTransform.DOLocalMoveY(-1495.5f, 0.3f).OnComplete(UnactiveMenu);
        }

        private void UnactiveMenu() {
            gameObject.SetActive(false);
        }
    }
}
