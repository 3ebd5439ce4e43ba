/*
 * Turns a press on a UI button into repeated onHoldE events plus a release event. A press starts a
 * coroutine chain, and each link stores itself in coroutine so that release or exit can stop the
 * current one. While the button is held and interactable, its scale pulses, and release or exit
 * eases it back to 1.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using UnityEngine.UI;

namespace Belvovia
{
    public class HoldButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerClickHandler
    {
        public delegate void HoldDelegate();
        public event HoldDelegate onHoldE;
        public bool disableAnim;

        Tween myTween;

        public void OnHold()
        {
            if(onHoldE != null)
            {
                onHoldE();
            }
        }

        public event HoldDelegate onHoldUp;
        public void OnHoldUp()
        {
            if (onHoldUp != null)
            {
                onHoldUp();
            }
        }
        
        public void OnPointerClick(PointerEventData eventData)
        {
            // A click also raises OnHold, so a tap shorter than 0.3 s still gives one event.
            OnHold();
        }

        Coroutine coroutine;
        public void OnPointerDown(PointerEventData eventData)
        {
            coroutine = StartCoroutine(HoldFirst());
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
                if(myTween != null)
                {
                    myTween.Kill();
                }
                myTween = transform.DOScale(1f, 0.1f);
            }
            // Only release raises onHoldUp; leaving the button stops the repeat without it.
            OnHoldUp();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
                if (myTween != null)
                {
                    myTween.Kill();
                }
                myTween = transform.DOScale(1f, 0.1f);
            }
        }

        IEnumerator HoldFirst()
        {

            // Requires a Button on the same object. The pulse loops between scale 1 and 1.05 every
            // 0.1 s until it is killed, and it kills itself at a loop step once the object is
            // inactive.
            if (GetComponent<Button>().interactable)
            {
                if (myTween != null)
                {
                    myTween.Kill();
                }
                transform.localScale = new Vector2(1f, 1f);
                if (!disableAnim)
                {
                    myTween = transform.DOScale(1.05f, 0.1f).SetLoops(-1, LoopType.Yoyo).OnStepComplete(() =>
                    {
                        if (!gameObject.activeInHierarchy)
                        {
                            myTween.Kill();
                        }
                    });
                }
            }
            yield return new WaitForSeconds(0.3f);
            OnHold();
            if (gameObject.activeInHierarchy)
            {
                // Example: held for 0.75 s, OnHold fires at 0.3 s, 0.6 s and 0.68 s, and after
                // that every 0.08 s.
                coroutine = StartCoroutine(Hold(true));
            }
        }

        IEnumerator Hold(bool isFirst)
        {

            // If the button turns non-interactable mid-hold, the pulse stops and the scale resets,
            // but the repeat keeps firing.
            if (!GetComponent<Button>().interactable)
            {
                if (myTween != null)
                {
                    myTween.Kill();
                }
                transform.localScale = new Vector2(1f, 1f);
            }

            if (!isFirst)
            {
                OnHold();
            }
            yield return new WaitForSeconds(isFirst ? 0.3f : 0.08f);
            coroutine = StartCoroutine(Hold(false));
        }
    }
}
