/*
 * Runs the make-movie tutorial by switching hand pointers on and off and typing tutorial lines
 * into dialogue boxes. The step methods are meant to be called in order: startTutorial,
 * makeMovieTutorial, tapProgressingTutorial, launchMovieTutorial, claimTutorial, Finish. Each step
 * hides the previous hand and shows the next one. openText and SwapText store the box being shown,
 * its animator, its full message, its tap hand, the masking flag and a callback in fields. The
 * coroutine they start plays the "in" animation, waits, then types the message with a tween. When
 * typing ends, or the skip button is pressed, skipText shows the whole message, then calls the
 * callback or shows the tap hand, then makes the panel tappable. CloseText and skipText read those
 * fields, so a box must have been opened first.
 */
namespace Belvovia
{
    using System;
    using System.Collections.Generic;
    using DG.Tweening;
    using MovementEffects;
    using UnityEngine;
    using UnityEngine.UI;
    using I2.Loc;

    /// <summary>
    /// Hand objects are plain scene objects that are toggled here, and the text arrays hold
    /// parallel dialogue boxes, so index i of each array belongs to the same box.
    /// </summary>
    public class MakeMovieTutorialView : MonoBehaviour
    {
        public StudioBuildingView building;

        public GameObject handPage;
        public GameObject handMakeMovie;
        public GameObject handClaim;
        public GameObject handLaunch;
        public GameObject handCast;
        public GameObject handTapProgressing;
        /// <summary>
        /// Set by openText or SwapText to the tap hand of the box now shown; skiptext shows it and
        /// closetext hides it.
        /// </summary>
        GameObject handTap;
        public GameObject[] handMakeMovieTutorial;

        public Text[] smallConvoText;
        public Text[] nameText;
        public Text[] smallConvoPopUpText;
        public Text[] namePopUp;
        public Animator[] smallconvoAnim;
        public Animator[] smallconvoAnimPopUp;
        public GameObject[] handNext;
        public GameObject[] handNextPopUp;
        public Image[] icon;
        public Image[] iconPopUp;

        /// <summary>
        /// Stays null until a box is opened; closetext checks it to choose between animating out
        /// and only hiding buttons.
        /// </summary>
        Animator currentAnim;
        Text currentText;
        /// <summary>
        /// Container of the box now visible; swaptext and closetext deactivate it.
        /// </summary>
        Transform parent;
        /// <summary>
        /// Full localized message, written at once by skiptext when typing is cut short.
        /// </summary>
        string currentcontent;

        public Button pageSelectionBtn;
        public Button makeMovieBtn;
        public Button claimBtn;
        public Button finishMovieBtn;
        public Button smallConvoPanelBtn;
        public Button skipTextBtn;
        public Button tapButton;

        public Director director;

        /// <summary>
        /// Only invoked by skiptext, and only when disableMasking is true.
        /// </summary>
        private System.Action callback;
        private bool disableMasking;
        /// <summary>
        /// Kept so skiptext can kill an unfinished typing tween.
        /// </summary>
        private Tween tween;

        #region Page Tutorial

        public void pageTutorialOpen()
        {
            building.gameObject.SetActive(false);
        }

        #endregion Page Tutorial

        #region Tutorial Make Movie

        public void startTutorial()
        {
            // Sends false to mark the start of the step; Finish sends the same event with true.
            GlobalGameEvent.OnSendDesignTutorial(ProgressionEvent.MakeMovie, false);
            building.SpawnBuilding();
            // The director is only sent into the scene if it is not already active.
            if (!director.gameObject.activeInHierarchy)
                director.GoIntoScene();
            openText("tutorial_10", TutorialConvo.SMALL);
        }

        public void makeMovieTutorial()
        {
            handCast.SetActive(true);
            // Stops any pending skiptext run, tagged "skip", so its delayed hand or callback
            // cannot fire after this step has started.
            Timing.KillCoroutines("skip");
            for (int i = 0; i < handMakeMovieTutorial.Length; i++)
            {
                handMakeMovieTutorial[i].SetActive(true);
            }

            handMakeMovie.SetActive(true);
            handPage.SetActive(false);
        }

        public void tapProgressingTutorial()
        {
            handMakeMovie.SetActive(false);
            for (int i = 0; i < handMakeMovieTutorial.Length; i++)
            {
                handMakeMovieTutorial[i].SetActive(false);
            }
            handCast.SetActive(false);
            openText("tutorial_12", TutorialConvo.SMALL);
        }

        public void launchMovieTutorial()
        {
            CloseText();
            handTapProgressing.SetActive(false);
            handLaunch.SetActive(true);
        }

        public void claimTutorial()
        {
            CloseText();
            handLaunch.SetActive(false);
            handClaim.SetActive(true);
        }

        public void Finish()
        {
            handClaim.SetActive(false);
            handTapProgressing.SetActive(false);

            GlobalGameEvent.OnSendDesignTutorial(ProgressionEvent.MakeMovie, true);
        }

        #endregion Tutorial Make Movie

        #region Text Tutorial

        /// <summary>
        /// Only index 0 of each box array is used: POPUP picks the pop-up set and any other type
        /// picks the small set. The director parameter hides the field of the same name and chooses
        /// between the player's name and the localized cat name.
        /// </summary>
        public void openText(string msg, TutorialConvo type, bool director = false, bool disableMasking = false, Action callback = null)
        {
            this.disableMasking = disableMasking;
            this.callback = callback;
            // Looks up the term under "Tutorial/", so msg "tutorial_10" becomes
            // "Tutorial/tutorial_10", while the bare msg picks the icon.
            var message = LocalizationManager.GetTermTranslation("Tutorial/" + msg);
            if (type != TutorialConvo.POPUP)
            {

                icon[0].sprite = TutorialPresenter.Instance.Icon(msg);
                icon[0].SetNativeSize();

                parent = smallConvoText[0].transform.parent;

                currentText = smallConvoText[0];
                handTap = handNext[0];

                if (director)
                {
                    nameText[0].text = PlayerPersistence.Instance.name.Value;
                }
                else
                {
                    nameText[0].text = LocalizationManager.GetTermTranslation("Tutorial Variable/CatName");
                }
                handTap.SetActive(false);
                parent.gameObject.SetActive(true);
                // Stopping the previous "opentext" run first keeps two typing coroutines from
                // writing into the same box.
                Timing.KillCoroutines("opentext");
                Timing.RunCoroutine(opentext(smallconvoAnim[0], smallConvoText[0], message), "opentext");
            }
            else
            {
                iconPopUp[0].sprite = TutorialPresenter.Instance.Icon(msg);
                iconPopUp[0].SetNativeSize();

                parent = smallConvoPopUpText[0].transform.parent;

                currentText = smallConvoPopUpText[0];
                handTap = handNextPopUp[0];

                if (director)
                {
                    namePopUp[0].text = PlayerPersistence.Instance.name.Value;
                }
                else
                {
                    namePopUp[0].text = LocalizationManager.GetTermTranslation("Tutorial Variable/CatName");
                }
                handTap.SetActive(false);
                parent.gameObject.SetActive(true);
                Timing.KillCoroutines("opentext");
                Timing.RunCoroutine(opentext(smallconvoAnimPopUp[0], smallConvoPopUpText[0], message), "opentext");
            }
        }

        IEnumerator<float> opentext(Animator anim, Text text, string content)
        {
            // The panel button is shown only when masking is on, and it stays non-interactable
            // until skiptext enables it after delaySkip.
            smallConvoPanelBtn.gameObject.SetActive(!disableMasking);
            smallConvoPanelBtn.interactable = false;
            currentText = text;
            text.text = string.Empty;
            currentcontent = content;
            anim.Play("in");

            currentAnim = anim;

            TutorialPresenter.Instance.playTextSound();
            // The 0.26 s pause lets the "in" animation play before the text and skip button
            // appear.
            yield return Timing.WaitForSeconds(0.26f);
            text.gameObject.SetActive(true);
            nameText[0].gameObject.SetActive(true);
            skipTextBtn.gameObject.SetActive(true);

            // DOText types the message over textSpeed seconds, and its completion calls skipText,
            // so natural completion and a tap on skip end in the same code.
            tween = text.DOText(content, TutorialPresenter.Instance.textSpeed).OnComplete(() => { skipText(); });
        }

        /// <summary>
        /// With a two-box set, the visible box becomes the outgoing one and the hidden box becomes
        /// the incoming one. For example, if box 0 is active and box 1 is hidden, prevAnim is 0 and
        /// anim is 1, so the boxes take turns. If several boxes are hidden, the last one in the
        /// array wins.
        /// </summary>
        public void SwapText(string msg, TutorialConvo type, bool director, bool disableMasking = false, Action callback = null)
        {
            this.disableMasking = disableMasking;
            this.callback = callback;
            var message = LocalizationManager.GetTermTranslation("Tutorial/" + msg);
            // Both start at index 0 and stay there when no box matches the loop's test.
            Animator anim = smallconvoAnim[0];
            Animator prevAnim = smallconvoAnim[0];
            Animator[] _smallconvoAnim = smallconvoAnim;
            Text[] _text = smallConvoText;
            GameObject[] _next = handNext;
            Image[] _image = icon;
            Text[] _nameText = nameText;
            if (type == TutorialConvo.POPUP)
            {
                _smallconvoAnim = smallconvoAnimPopUp;
                _text = smallConvoPopUpText;
                _next = handNextPopUp;
                _image = iconPopUp;
                _nameText = namePopUp;
            }

            for (int i = 0; i < _smallconvoAnim.Length; i++)
            {
                if (_smallconvoAnim[i].transform.parent.gameObject.activeInHierarchy)
                {
                    prevAnim = _smallconvoAnim[i];
                    _text[i].gameObject.SetActive(false);
                    handNext[i].gameObject.SetActive(false);
                    _nameText[i].gameObject.SetActive(false);
                }
                else
                {
                    anim = _smallconvoAnim[i];
                    currentText = _text[i];
                    _text[i].text = string.Empty;
                    handTap = _next[i];
                    _nameText[i].gameObject.SetActive(true);
                    _image[i].sprite = TutorialPresenter.Instance.Icon(msg);
                    _image[i].SetNativeSize();
                    if (director)
                        _nameText[i].text = PlayerPersistence.Instance.name.Value;
                    else
                        _nameText[i].text = LocalizationManager.GetTermTranslation("Tutorial Variable/CatName");
                }
            }
            handTap.SetActive(false);
            // Tagged "swaptext" so skiptext can stop it.
            Timing.RunCoroutine(swaptext(prevAnim, anim, currentText, message), "swaptext");
        }

        /// <summary>
        /// Shows the incoming box and plays "out" on the outgoing one. It then deactivates the old
        /// container, which parent still names at this point, and plays "in". After the pause,
        /// parent is pointed at the new box so a later CloseText or swap hides the right container.
        /// </summary>
        IEnumerator<float> swaptext(Animator animOut, Animator animIn, Text nextText, string content)
        {
            smallConvoPanelBtn.gameObject.SetActive(!disableMasking);
            smallConvoPanelBtn.interactable = false;
            currentText = nextText;
            currentcontent = content;
            animIn.transform.parent.gameObject.SetActive(true);
            skipTextBtn.gameObject.SetActive(false);
            animOut.Play("out");
            parent.gameObject.SetActive(false);
            animIn.Play("in");

            currentAnim = animIn;

            skipTextBtn.gameObject.SetActive(true);
            TutorialPresenter.Instance.playTextSound();
            yield return Timing.WaitForSeconds(0.26f);
            nextText.gameObject.SetActive(true);
            parent = animIn.transform.parent;
            tween = nextText.DOText(content, TutorialPresenter.Instance.textSpeed).OnComplete(() => { skipText(); });
        }

        public void CloseText()
        {
            Timing.RunCoroutine(closetext());
        }

        /// <summary>
        /// If no box was ever opened, only the buttons are hidden. Otherwise the 0.4 s wait lets
        /// the "out" animation finish before the container is deactivated.
        /// </summary>
        IEnumerator<float> closetext()
        {
            if (currentAnim != null)
            {
                currentAnim.Play("out");
                for (int i = 0; i < nameText.Length; i++)
                    nameText[i].gameObject.SetActive(false);
                handTap.SetActive(false);
                currentText.gameObject.SetActive(false);
                smallConvoPanelBtn.interactable = false;
                yield return Timing.WaitForSeconds(0.4f);
                parent.gameObject.SetActive(false);
                smallConvoPanelBtn.gameObject.SetActive(false);
                skipTextBtn.gameObject.SetActive(false);
                yield break;
            }
            else
            {
                smallConvoPanelBtn.gameObject.SetActive(false);
                smallConvoPanelBtn.interactable = false;
                skipTextBtn.gameObject.SetActive(false);
                yield return 0;
            }
        }

        /// <summary>
        /// Wired to the skip button and to typing completion; the coroutine is tagged "skip" so
        /// makeMovieTutorial can cancel it.
        /// </summary>
        public void skipText()
        {
            skipTextBtn.gameObject.SetActive(false);
            Timing.RunCoroutine(skiptext(), "skip");
        }

        IEnumerator<float> skiptext()
        {
            if (tween != null)
                tween.Kill();
            // Both typing coroutines are stopped so neither can start a new tween after the full
            // text has been written.
            Timing.KillCoroutines("swaptext");
            Timing.KillCoroutines("opentext");
            currentText.text = currentcontent;
            yield return Timing.WaitForSeconds(TutorialPresenter.Instance.delayHand);
            // When masking is disabled, the callback drives the next step and the hand stays
            // hidden. Otherwise the hand is shown and the player moves on by tapping the panel.
            if (disableMasking && callback != null)
                callback();
            handTap.SetActive(!disableMasking);
            yield return Timing.WaitForSeconds(TutorialPresenter.Instance.delaySkip);
            // Waiting delaySkip before enabling the panel keeps a fast second tap from skipping
            // the fully shown line.
            smallConvoPanelBtn.interactable = true;
        }

        #endregion Text Tutorial
    }
}
