/*
 * Side panel view that slides horizontally with one tracked tween: Open moves its RectTransform to
 * x -440 and activates it, Close moves it to x 440 and deactivates it on completion. After a close
 * it waits 0.15 s and shows a cross-promote interstitial if the manager reports ready. GotoCast
 * and GotoHidden are mirror-image tab highlights: the chosen tab's arrow shows and bobs, its cover
 * hides and its button turns white and pulses, while the other tab is covered and dimmed to gray
 * 90.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using MovementEffects;
using Belvovia.CrossPromote;

namespace Belvovia
{
    public class EncyclopediaPanelView : MonoBehaviour, ISidePanelView
    {
        public Button previousBtn;
        public Button castButton;
        public Button hiddenItemButton;
        public Transform ArrowCast;
        public Transform ArrowHidden;
        public Transform CastCover;
        public Transform HiddenCover;
        public Text titleText;
        public RectTransform myRectTrans;
        /// <summary>
        /// Holds the last slide so Open and Close can kill it first; otherwise an unfinished
        /// Close's OnComplete could deactivate the panel right after it reopens.
        /// </summary>
        Tween tween;

        public void Initialize()
        {
            // The panel starts hidden until Open runs.
            gameObject.SetActive(false);
            titleText.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/SIDEPANEL_ENCYCLOPEDIA_TITLE");
        }

        public void Open()
        {
            this.ArrowHidden.gameObject.SetActive(false);
            this.ArrowCast.gameObject.SetActive(true);
            if (this.tween != null) this.tween.Kill();
            this.tween = myRectTrans.DOAnchorPosX(-440,0.3f);
            gameObject.SetActive(true);
            // Each open announces this panel through the global UI order event.
            GlobalGameEvent.OnUIButtonOrderChanged (UITrack.uiEncyclopedia);
        }

        public void Close()
        {
            if (this.tween != null) this.tween.Kill();
            this.tween = myRectTrans.DOAnchorPosX(440,0.3f).OnComplete (UnactiveMenu);
            Timing.RunCoroutine(this.showIntersitial());
        }

        public void GotoCast () {
            this.ArrowHidden.gameObject.SetActive(false);
            this.ArrowCast.gameObject.SetActive(true);
            this.CastCover.gameObject.SetActive (false);
            this.HiddenCover.gameObject.SetActive (true);
            // Two yoyo loops move the arrow to local y -812 and back in 0.4 s total, one bounce.
            this.ArrowCast.DOLocalMoveY(-812, 0.2f).SetLoops (2, LoopType.Yoyo);
            this.castButton.image.color = Color.white;
            this.hiddenItemButton.image.color = new Color32 (90, 90, 90, 255);
            // Scales to 1.2 and back over 0.2 s as a single pulse.
            this.castButton.transform.DOScale (new Vector3 (1.2f, 1.2f, 1.2f), 0.1f).SetLoops (2, LoopType.Yoyo);
        }

        public void GotoHidden () {
            this.ArrowHidden.gameObject.SetActive(true);
            this.ArrowCast.gameObject.SetActive(false);
            this.HiddenCover.gameObject.SetActive (false);
            this.CastCover.gameObject.SetActive (true);
            this.ArrowHidden.DOLocalMoveY(-812, 0.2f).SetLoops (2, LoopType.Yoyo);

            this.castButton.image.color = new Color32 (90, 90, 90, 255);
            this.hiddenItemButton.image.color = Color.white;
            this.hiddenItemButton.transform.DOScale (new Vector3 (1.2f, 1.2f, 1.2f), 0.1f).SetLoops (2, LoopType.Yoyo);
        }

        void UnactiveMenu()
        {
            gameObject.SetActive(false);
        }

        IEnumerator<float> showIntersitial()
        {
            yield return Timing.WaitForSeconds(0.15f);
            // The interstitial is skipped entirely when the manager is not ready; nothing retries
            // it.
            if(CrossPromoteManager.Instance.ready)
                CrossPromoteManager.Instance.ShowInterstitialEncyclopedia();
        }

        public Button PreviousBtn()
        {
            return this.previousBtn;
        }

        public GameObject GameObject()
        {
            return gameObject;
        }

    }
}
