using UnityEngine;
using UnityEngine.EventSystems;

namespace Belvovia
{
    public class AwardCeremonySwipe : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public float minSwipeLength = 5.0f;
        [HideInInspector]
        public bool animStart = false;

        public Trophy trophy;
        Vector2 firstClickPos, secondClickPos, currentSwipe;

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!trophy.canSwipe)
                return;

            firstClickPos = new Vector2(0, 0);
            secondClickPos = new Vector2(0, 0);
            currentSwipe = new Vector2(0, 0);
            firstClickPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            trophy.canSwipe = false;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!animStart)
            {
                secondClickPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                currentSwipe = new Vector3(secondClickPos.x - firstClickPos.x, secondClickPos.y - firstClickPos.y);
                if (currentSwipe.magnitude > minSwipeLength)
                {
                    currentSwipe.Normalize();
                    if (currentSwipe.y > 0 && currentSwipe.x > -0.5f && currentSwipe.x < 0.5f)
                    {
                        trophy.animView.Animate(trophy.modelTemp.teamID, trophy.FinishRewardAnim);
                        trophy.canSwipe = false;
                        animStart = true;
                        return;
                    }
                }
                trophy.canSwipe = true;
            }
        }
    }
}
