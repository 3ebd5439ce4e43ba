/*
 * Gives a press feedback by scaling: on pointer down it tweens to 1.2, or 1.1 for LONGBUTTON, over
 * 0.1 seconds, and on pointer up back to 1. It scales the assigned button transform if there is
 * one, otherwise its own.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public enum buttonType { LONGBUTTON, SMALLBUTTON };

namespace Belvovia
{
    public class ButtonScript : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public Transform button;
        public buttonType Type;

        Tween tween;

        public void OnPointerDown(PointerEventData eventData)
        {
            float scale = 1.2f;
            if (Type == buttonType.LONGBUTTON)
                scale = 1.1f;
            // Requires a Button component on the same GameObject. A non-interactable button does
            // not grow, but release still resets its scale.
            if (GetComponent<Button>().interactable)
            {
                if (button != null)
                {
                    tween = button.DOScale(scale, 0.1f);
                }
                else
                {
                    tween = this.transform.DOScale(scale, 0.1f);
                }
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (button != null)
            {
                // Killing the press tween first keeps it from overriding the return to scale 1.
                if (tween != null)
                    tween.Kill();
                tween = button.DOScale(1f, 0.1f);
            }
            else
            {
                if (tween != null)
                    tween.Kill();
                tween = this.transform.DOScale(1f, 0.1f);
            }
        }
    }
}
