/*
 * Handles one character spot. Its Spine effect hides itself when a clip completes, and a text
 * animation marks a talent level-up. It makes the spot's character and talent bubble jump, and
 * shows a message in the talent bubble for four seconds.
 */
using DG.Tweening;
using MovementEffects;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace Belvovia
{
    public class SpotView : MonoBehaviour
    {
        [HideInInspector] public CharacterAnimation character;
        [HideInInspector] public BuildingType buildingType;
        public Spine.Unity.SkeletonAnimation anim;
        public Animator animText;
        public GameObject effectText;
        public AnimationClip animClip;
        public BubbleView BubbleTalent;
        public RectTransform BubbleTalentRect;

        private FSM FSM
        {
            get
            {
                return Belvovia.FSM.Instance;
            }
        }

        /// <summary>
        /// The Spine object is activated so the Complete handler can be registered, then hidden
        /// until StartAnim shows it; any completed track entry hides it again.
        /// </summary>
        public void Initialize()
        {
            if (BubbleTalent != null)
            {
                BubbleTalent.Initialize();
            }
            if (!anim.gameObject.activeInHierarchy)
            {
                anim.gameObject.SetActive(true);
            }
            if (anim != null)
            {
                anim.AnimationState.Complete += delegate (Spine.TrackEntry a)
                {
                    anim.gameObject.SetActive(false);
                };
                anim.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// If the effect is already visible the clip is queued after the current one instead of
        /// restarting, and the level-up text is not replayed.
        /// </summary>
        public void StartAnim()
        {
            if (!anim.gameObject.activeInHierarchy)
            {
                anim.gameObject.SetActive(true);
                anim.state.SetAnimation(0, "animation", false);
                animText.gameObject.SetActive(true);
                animText.Play("talent_level_up");
            }
            else
            {
                anim.state.AddAnimation(0, "animation", false, 0);
            }
        }

        /// <summary>
        /// CharacterJump and CharacterJumpInStudio split spots by whether the character has a
        /// spotStudio; both need a character assigned.
        /// </summary>
        public void CharacterJump()
        {
            if (character.spotStudio == null)
            {
                character.CharacterJump();
                BubbleJump();
            }
        }

        public void CharacterJumpInStudio()
        {
            if (character.spotStudio != null)
            {
                character.CharacterJump();
                BubbleJump();
            }
        }

        public void BubbleJump()
        {
            // Resetting to zero first makes each jump start from rest; the bubble rises 70 units
            // once and lands over 1.7 to 2.3 s with a bouncing ease.
            BubbleTalentRect.anchoredPosition = Vector3.zero;
            BubbleTalentRect.DOJumpAnchorPos(Vector3.zero, 70, 1, Random.Range(1.7f, 2.3f))
                .SetEase(Ease.OutBounce);
        }

        public void WriteBubble(string text)
        {
            Timing.RunCoroutine(writeBubbleDelay(text));
        }

        /// <summary>
        /// Without a bubble the coroutine ends at once; otherwise the text stays visible for 4 s.
        /// </summary>
        IEnumerator<float> writeBubbleDelay(string text)
        {
            if (BubbleTalent != null)
            {
                BubbleTalent.text.text = text;
                BubbleTalent.gameObject.SetActive(true);
                yield return Timing.WaitForSeconds(4f);
                BubbleTalent.gameObject.SetActive(false);
            }
        }
    }
}
