/*
 * Detects an upward swipe over the lootbox and uses it to start the opening animation. A press
 * records the pointer start only while the shared booster allows swiping, and it clears that
 * permission so only one press is tracked at a time. On release the drag is measured. If it is
 * long enough and mostly upward, each card background is tinted by rarity and the booster's cards
 * and finish callback go to the opening view. Any other release gives swipe permission back, and
 * once animStart is set no later release is handled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using MovementEffects;

namespace Belvovia
{
    public class LootboxOpeningSwipe : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [HideInInspector]
        public bool animStart;

        public Booster booster;

        /// <summary>
        /// Threshold in screen pixels, because both positions come from Input.mousePosition.
        /// </summary>
        public float minSwipeLength = 5f;
        Vector2 firstClickPos;
        Vector2 secondClickPos;
        Vector2 currentSwipe;
        public AudioClip BoxAction;

        public void OnPointerDown(PointerEventData eventData)
        {
            if (booster.canSwipe)
            {
                firstClickPos = new Vector2();
                secondClickPos = new Vector2();
                currentSwipe = new Vector2();

                firstClickPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

                booster.canSwipe = false;
            }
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
                    // After normalizing, a positive y with x between -0.5 and 0.5 keeps drags
                    // within about 30 degrees of straight up. For example, a drag of (3, 10)
                    // normalizes to about (0.29, 0.96) and counts.
                    if (currentSwipe.y > 0f && currentSwipe.x > -0.5f && currentSwipe.x < 0.5f)
                    {
                        //upwardSwipe
                        SoundEffect.Instance.StopLoopSound();
                        SoundEffect.Instance.PlaySound(BoxAction);

                        for (int i = 0; i < booster.boosterArray.Length; i++)
                        {
                            booster.animView.rarityBackground[i].color = booster.RarityColor[(int)booster.boosterArray[i].rarity];
                        }

                        booster.animView.finishAnimBtn.gameObject.SetActive(false);
                        booster.animView.Animate(booster.boosterArray, booster.finishReward);

                        booster.canSwipe = false;

                        animStart = true;
                        return;
                    }
                }

                booster.canSwipe = true;
            }
        }
    }
}
