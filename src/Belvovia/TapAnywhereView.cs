/*
 * Forwards pointer presses to TapAnywherePresenter.OnTap and stores the press position for the tap
 * effect. It accepts one press and then ignores further presses until the pointer is released.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Belvovia
{
    public class TapAnywhereView : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public Button button;

        private bool canTap = true;

        public void OnPointerDown(PointerEventData eventData)
        {
            if (canTap)
            {
                TapEffectCollection.Instance.touchPos = eventData.pressPosition;
                TapAnywherePresenter.Instance.OnTap();
                canTap = false;
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            canTap = true;
        }
    }
}
