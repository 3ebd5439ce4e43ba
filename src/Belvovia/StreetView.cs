/*
 * Plays a road reveal for the current building. The road mask is set to the width stored for that
 * building's index and tweened wider by gapSize over 2 s, and the mask and animation object are
 * enabled only while it runs.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine.UI;
using Spine.Unity;

namespace Belvovia
{
    public class StreetView : MonoBehaviour
    {
        public RectTransform roadMask;
        public RectMask2D mask;
        public GameObject animation;
        public float[] animCheckPoint;
        public float gapSize;

        private int index;
        private bool playing;

        void Start()
        {
            // Skipped when a transition has already begun, so Start does not hide one started
            // earlier.
            if (!playing)
            {
                this.mask.enabled = false;
                this.animation.SetActive(false);
            }
        }

        public void OnPlayTransition()
        {
            this.playing = true;
            this.mask.enabled = true;
            this.animation.SetActive(true);

            this.index = FSM.Instance.buildingNumber.Value;
            Debug.Log("<color=blue>BUILDING NUMBER : " + this.index + "</color>");

            if (!this.gameObject.activeSelf)
            {
                this.gameObject.SetActive(true);
            }

            // Example: a checkpoint of 300 and a gapSize of 150 widen the mask from 300 to 450.
            // The building number must be a valid index into animCheckPoint.
            this.roadMask.sizeDelta = new Vector2(this.animCheckPoint[this.index], this.roadMask.sizeDelta.y);
            this.roadMask.DOSizeDelta(new Vector2(this.animCheckPoint[this.index] + this.gapSize, this.roadMask.sizeDelta.y), 2f, false).OnComplete(()=> 
            {
                this.animation.SetActive(false);
                this.mask.enabled = false;
                this.playing = false;
            });
        }
    }
}
