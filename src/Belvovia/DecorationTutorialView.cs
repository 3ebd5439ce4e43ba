/*
 * Shows one speech bubble for the decoration tutorial and types its localized text in with a
 * DOTween tween. openText stores the callback, sets the icon and speaker name, and starts the
 * coroutine tagged "opentext". That coroutine plays "in", waits 0.26 s and then types the content.
 * Whether typing ends by itself or skip is pressed, skiptext shows the full text, waits the shared
 * hand delay, then shows the finish hand and runs the callback. Finish and CloseText play "out"
 * and hide the bubble.
 */
using UnityEngine;
using System.Collections;
using MovementEffects;
using UnityEngine.UI;
using DG.Tweening;
using System;
using I2.Loc;
using UniRx;


namespace Belvovia
{
    public class DecorationTutorialView : MonoBehaviour
    {
        /// <summary>
        /// Stays null until opentext runs; closetext uses this to tell whether a bubble was ever
        /// opened.
        /// </summary>
        private Animator currentAnim;
        private Text currentText;
        /// <summary>
        /// Full localized message, kept so skiptext can show it all at once.
        /// </summary>
        private string currentcontent;
        private Action callback;
        private Transform parent;
        private Tween tween;

        public GameObject handTap;
        public GameObject handFinish;
        public Text smallConvoText;
        public Text nameText;
        public Animator smallconvoAnim;
        public Image icon;
        public Button skipTextBtn;
        public Button levelUpBtn;

        public void openText(string msg, Action callback)
        {
            this.callback = callback;
            var content = LocalizationManager.GetTermTranslation("Tutorial/" + msg);

            icon.sprite = TutorialPresenter.Instance.Icon(msg);
            icon.SetNativeSize();
            parent = smallConvoText.transform.parent;
            currentText = smallConvoText;

            nameText.text = LocalizationManager.GetTermTranslation("Tutorial Variable/CatName");
            handTap.SetActive(false);
            parent.gameObject.SetActive(true);
            // Killing by tag stops an earlier typing run, so two coroutines never write into the
            // same text.
            Timing.KillCoroutines("opentext");
            Timing.RunCoroutine(opentext(smallconvoAnim, smallConvoText, content), "opentext");
        }

        System.Collections.Generic.IEnumerator<float> opentext(Animator anim, Text text, string content)
        {
            currentText = text;
            text.text = string.Empty;
            currentcontent = content;

            anim.Play("in");
            currentAnim = anim;
            TutorialPresenter.Instance.playTextSound();
            yield return Timing.WaitForSeconds(0.26f);
            text.gameObject.SetActive(true);
            nameText.gameObject.SetActive(true);
            skipTextBtn.gameObject.SetActive(true);

            // Typing time comes from TutorialPresenter.textSpeed. On completion it takes the same
            // skip path, so the callback fires whether the player waits or taps skip.
            tween = text.DOText(content, TutorialPresenter.Instance.textSpeed).OnComplete(() => 
            {
                skipText();
            });

        }

        public void skipText()
        {
            skipTextBtn.gameObject.SetActive(false);
            Timing.RunCoroutine(skiptext());
        }

        System.Collections.Generic.IEnumerator<float> skiptext()
        {
            // Stops the typing tween so it cannot overwrite the full text set below.
            if (tween != null)
                tween.Kill();

            Timing.KillCoroutines("opentext");
            currentText.text = currentcontent;
            yield return Timing.WaitForSeconds(TutorialPresenter.Instance.delayHand);

            // Without a callback, the finish hand stays hidden and nothing else happens.
            if (callback != null)
            {
                handFinish.SetActive(true);
                callback();
            }
        }

        public void Finish()
        {
            CloseText();
            handFinish.SetActive(false);
        }

        public void CloseText()
        {
            Timing.RunCoroutine(closetext());
        }

        public System.Collections.Generic.IEnumerator<float> closetext()
        {
            // With no bubble ever opened, only the skip button is hidden.
            if (currentAnim != null)
            {
                handFinish.SetActive(false);
                currentAnim.Play("out");
                handTap.SetActive(false);
                currentText.gameObject.SetActive(false);
                nameText.gameObject.SetActive(false);
                // Gives the "out" animation 0.4 s before the bubble's container is deactivated.
                yield return Timing.WaitForSeconds(0.4f);
                parent.gameObject.SetActive(false);
                skipTextBtn.gameObject.SetActive(false);
            }
            else
            {
                skipTextBtn.gameObject.SetActive(false);
                yield return 0.0f;
            }
        }
    }
}
