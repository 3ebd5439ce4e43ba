/*
 * Top-bar element that pulses on Shake: it scales to 1.25 over 0.3 s and then back to 1 over 0.3
 * s, killing any running pulse first. Position gives its world position.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Belvovia
{
    public class TopUITarget : MonoBehaviour
    {
        private Tween tween;

        public void Shake()
        {
            if (tween != null)
                tween.Kill();

			tween = transform.DOScale(new Vector3(1.25f,1.25f,1.25f),0.3f).OnComplete(() => 
			{
				// The return tween is stored too, so a new Shake can kill it mid-way.
				tween = transform.DOScale(new Vector3(1f,1f,1f),0.3f);
			});
        }

        public Vector3 Position
        {
            get { return transform.position; }
        }
    }
}
