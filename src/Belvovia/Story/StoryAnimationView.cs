/*
 * Animates one story image, either by fading it in or with a quick scale pop, and lets the caller
 * jump straight to the finished look. The running tween is kept so that Skip can kill it before
 * setting the end state directly.
 */
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;
using DG.Tweening;

namespace Belvovia.Story
{
    public class StoryAnimationView : MonoBehaviour
    {
        public AnimationType AnimType;
        public Image img;
        public GameObject HandNext;
        private Tween tween;

        public void Open()
        {
            if (AnimType == AnimationType.FADE)
            {
                tween = img.DOFade(1.0f, 1.0f);
            }
            else
            {
                // Scales up to 1.1 and back down to 1.0, 0.2 seconds in total, then shows HandNext
                // if one is set.
                tween = img.transform.DOScale(1.1f, 0.1f).OnComplete(() =>
                {
                    tween = img.transform.DOScale(1.0f, 0.1f);

                    if (HandNext != null)
                    {
                        HandNext.SetActive(true);
                    }
                });
            }
        }

        public void Skip()
        {
            if (tween != null)
                tween.Kill();

            if (AnimType == AnimationType.FADE)
            {
                img.color = new Color(255, 255, 255, 255);
            }
            else
            {
                img.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            }
        }

        public void Close()
        {
            // This tween is not stored in tween, so Skip does not stop it.
            img.DOFade(0.0f, 0.5f);
        }
    }
}
