/*
 * Presents the TV show tutorial's dialogue and hints for TvShowTutorialPresenter.
 * movetoTvShowTutorial locks building scrolling and opens the first line, SwapText moves later
 * lines between the panels in smallconvoAnim, and upgradeTvShowTutorial shows a line filled with
 * the first show's yield and collect time. Lines are typed with DOTween inside MEC coroutines
 * tagged "opentext" and "swaptext". skipText completes a line, then either shows the tap hand or,
 * when disableMasking is set, runs the stored callback. Finish hides the show hand, closes the
 * dialogue and reports TV show progression.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using MovementEffects;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Belvovia
{
    public class TvShowTutorialView : MonoBehaviour
    {
        public GameObject pageSelectionAnim;
        public ShowItemView showitem;
        public GameObject handTvTutor;
        public TVShowViewManager building;

        /// <summary>
        /// Tap hint of the panel on screen, taken from handNext by openText and SwapText.
        /// </summary>
        private GameObject handTap;

        public Text[] smallConvoText;
        public Text[] nameText;

        public Animator[] smallconvoAnim;


        public GameObject[] handNext;

        public Image[] icon;

        public Button smallConvoButton;
        public Button skipTextBtn;

        /// <summary>
        /// Null until a line has been opened, which sends closetext down its button-only branch.
        /// </summary>
        private Animator currentAnim;
        private Text currentText;
        /// <summary>
        /// Container of the visible panel; swaptext hides it first, so openText must run before any
        /// SwapText.
        /// </summary>
        private Transform parent;
        /// <summary>
        /// Full text of the current line, written at once by skiptext.
        /// </summary>
        private string currentcontent;

        /// <summary>
        /// Set per line by SwapText: hides the advance button and the tap hand, and lets skiptext
        /// run the callback.
        /// </summary>
        private bool disableMasking;

        /// <summary>
        /// Stored by SwapText and run by skiptext only when disableMasking is set.
        /// </summary>
        private System.Action callback;

        private Tween tween;


        public void pageTutorialOpen()
        {
            pageSelectionAnim.SetActive(true);
        }


        public void upgradeTvShowTutorial()
        {
            // SwapText's format step reads yield and collect time from showitem.show, so it is
            // assigned first.
            showitem.show = TVShowTablePresenter.Instance.shows[0];

            // With masking and format on and disableMasking off, the line is formatted, the skip
            // button stays hidden while it types, and the show item is masked when typing ends.
            SwapText("tutorial_43", false, false, null, true, true);

            handTvTutor.SetActive(false);
        }

        public void newTvShowTutorial()
        {
            handTvTutor.SetActive(true);
        }

        public void movetoTvShowTutorial()
        {
            pageSelectionAnim.SetActive(false);

            smallConvoButton.gameObject.SetActive(true);
            smallConvoButton.interactable = false;


            // Blocks swiping to other buildings until the presenter re-enables it.
            BuildingScrollSnap.Instance.rect.GetComponent<ScrollRect>().horizontal = false;

            if (!FSM.Instance.isMenuSection.Value)
            {
                FSM.Instance.isMenuSection.Value = true;
            }

            openText("tutorial_41");
        }


        public void Finish()
        {
            handTvTutor.SetActive(false);
            CloseText();

            GlobalGameEvent.OnSendDesignTutorial(ProgressionEvent.TVShow);
        }


        public void openText(string msg, bool director = false)
        {
            // msg "tutorial_41" resolves the term "Tutorial/tutorial_41".
            var localize = LocalizationManager.GetTermTranslation($"Tutorial/{msg}");
            icon[0].sprite = TutorialPresenter.Instance.Icon(msg);
            icon[0].SetNativeSize();
            // Kept so that a later swap or close can hide the first panel.
            parent = smallConvoText[0].transform.parent;

            currentText = smallConvoText[0];

            currentText.gameObject.SetActive(true);
            nameText[0].gameObject.SetActive(true);

            handTap = handNext[0];

            // director names the player as speaker; otherwise the localized CatName term is used.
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

            // Cancels a line still typing so that it cannot write over this one.
            Timing.KillCoroutines("opentext");

            Timing.RunCoroutine(opentext(smallconvoAnim[0], smallConvoText[0], localize), "opentext");
        }

        private IEnumerator<float> opentext(Animator anim, Text text, string content)
        {
            smallConvoButton.gameObject.SetActive(true);

            smallConvoButton.interactable = false;

            currentText = text;

            // Emptied so that DOText types the line from the start.
            text.text = string.Empty;

            currentcontent = content;

            anim.Play("in");

            currentAnim = anim;

            TutorialPresenter.Instance.playTextSound();

            // Gives the "in" animation 0.26 s before the text shows.
            yield return Timing.WaitForSeconds(0.26f);

            text.gameObject.SetActive(true);

            nameText[0].gameObject.SetActive(true);

            skipTextBtn.gameObject.SetActive(true);

            // The skip button is offered only while DOText is revealing the line over textSpeed
            // seconds.
            tween = text.DOText(content, TutorialPresenter.Instance.textSpeed).OnComplete(() => { skipTextBtn.gameObject.SetActive(false); });


            // With textSpeed 2 and delayHand 0.5, the hand appears 2.5 s after typing starts, and
            // the button unlocks delaySkip after that.
            yield return Timing.WaitForSeconds(TutorialPresenter.Instance.delayHand + TutorialPresenter.Instance.textSpeed);

            handTap.SetActive(true);

            yield return Timing.WaitForSeconds(TutorialPresenter.Instance.delaySkip);

            smallConvoButton.interactable = true;
        }

        /// <summary>
        /// Fills the hidden panel with msg and queues swaptext to move from the visible panel to
        /// it. smallConvoText, handNext, nameText and icon are indexed by the loop over
        /// smallconvoAnim, so they need at least as many entries.
        /// </summary>
        public void SwapText(string msg, bool director, bool disableMasking = false, Action callback = null, bool masking = false, bool format = false)
        {
            this.callback = callback;
            this.disableMasking = disableMasking;
            
            var localize = LocalizationManager.GetTermTranslation($"Tutorial/{msg}");

            // CalculateYield refreshes the show first; {0} receives the abbreviated yield per
            // collect and {1} the collect time.
            if (format)
            {
                showitem.show.CalculateYield();
                var yield = Utility.ToAbbreviation(showitem.show.yieldPerCollect.Value, false);
                localize = string.Format(LocalizationManager.GetTermTranslation($"Tutorial/{msg}"), yield, showitem.show.collectTime.ToString());
            }

            var animOut = smallconvoAnim[0];
            var animIn = smallconvoAnim[0];
            var anims = smallconvoAnim;
            var texts = smallConvoText;
            var hands = handNext;
            var icons = icon;


            var names = nameText;

            for (var i = 0; i < anims.Length; i++)
            {
                // The panel whose container is active is on screen and has its text, hand and name
                // hidden. Any other panel is emptied and filled for the new line, becoming
                // currentText and handTap.
                if (anims[i].transform.parent.gameObject.activeInHierarchy)
                {
                    animIn = anims[i];
                    texts[i].gameObject.SetActive(false);
                    handNext[i].gameObject.SetActive(false);
                    names[i].gameObject.SetActive(false);
                }
                else
                {
                    animOut = anims[i];

                    currentText = texts[i];

                    texts[i].text = string.Empty;


                    names[i].gameObject.SetActive(true);

                    handTap = hands[i];

                    icons[i].sprite = TutorialPresenter.Instance.Icon(msg);
                    icons[i].SetNativeSize();

                    if (director)
                    {
                        names[i].text = PlayerPersistence.Instance.name.Value;
                    }
                    else
                    {
                        names[i].text = LocalizationManager.GetTermTranslation("Tutorial Variable/CatName");
                    }
                }
            }


            // The prepared panel's hand stays hidden until skiptext decides whether to show it.
            handTap.SetActive(false);

            Timing.KillCoroutines("swaptext");
            Timing.KillCoroutines("opentext");

            // Passed crosswise: the on-screen animator fills swaptext's animOut and plays "out",
            // and the prepared one plays "in".
            Timing.RunCoroutine(swaptext(animIn, animOut, currentText, localize, masking), "swaptext");
        }

        private IEnumerator<float> swaptext(Animator animOut, Animator animIn, Text nextText, string content, bool masking)
        {
            // Under disableMasking the advance button disappears, so the next step comes only
            // through the callback.
            smallConvoButton.gameObject.SetActive(!disableMasking);

            smallConvoButton.interactable = false;

            currentText = nextText;

            currentcontent = content;

            animIn.transform.parent.gameObject.SetActive(true);

            skipTextBtn.gameObject.SetActive(false);

            animOut.Play("out");

            // Still the previous panel's container; parent is switched to the new one only after
            // the delay.
            parent.gameObject.SetActive(false);

            animIn.Play("in");


            currentAnim = animIn;

            TutorialPresenter.Instance.playTextSound();

            yield return Timing.WaitForSeconds(0.26f);

            nextText.gameObject.SetActive(true);

            // Masking lines cannot be skipped by button, so they end only when their tween
            // completes.
            if (!masking)
            {
                skipTextBtn.gameObject.SetActive(true);
            }

            parent = animIn.transform.parent;

            // Every swapped line ends through skipText, so the hand or callback follows
            // automatically; masking lines first activate the show item's parent and call its
            // Masking.
            tween = nextText.DOText(content, TutorialPresenter.Instance.textSpeed).OnComplete(() =>
            {
                if (masking)
                {
                    showitem.transform.parent.gameObject.SetActive(true);
                    showitem.Masking();
                }

                skipText();
            });
        }


        public void CloseText()
        {
            Timing.RunCoroutine(closetext());
        }

        public IEnumerator<float> closetext()
        {
            if (currentAnim != null)
            {
                currentAnim.Play("out");

                handTap.SetActive(false);

                currentText.gameObject.SetActive(false);

                for (var i = 0; i < nameText.Length; i++)
                {
                    nameText[i].gameObject.SetActive(false);
                }

                // Lets the "out" animation play for 0.4 s before the container is disabled.
                yield return Timing.WaitForSeconds(0.4f);

                parent.gameObject.SetActive(false);

                smallConvoButton.gameObject.SetActive(false);

                smallConvoButton.interactable = false;
                skipTextBtn.gameObject.SetActive(false);
            }
            else
            {
                smallConvoButton.gameObject.SetActive(false);
                smallConvoButton.interactable = false;
                skipTextBtn.gameObject.SetActive(false);
                
                // Yields once so that both branches run as a coroutine.
                yield return 0f;
            }
        }


        public void skipText()
        {
            // Hidden at once so that a second press cannot queue another skiptext.
            skipTextBtn.gameObject.SetActive(false);

            Timing.RunCoroutine(skiptext());
        }

        private IEnumerator<float> skiptext()
        {
            // Stops the tween and both typing coroutines so that they cannot later overwrite the
            // text or re-show the hand and button.
            if (tween != null) tween.Kill();
            Timing.KillCoroutines("swaptext");
            Timing.KillCoroutines("opentext");
            currentText.text = currentcontent;

            yield return Timing.WaitForSeconds(TutorialPresenter.Instance.delayHand);

            // Ordinary lines show the tap hand; with disableMasking the callback runs instead, for
            // example showing handTvTutor after tutorial_44.
            handTap.SetActive(!disableMasking);
            if (disableMasking && callback != null)
            {
                callback();
            }
            yield return Timing.WaitForSeconds(TutorialPresenter.Instance.delaySkip);

            // Only now can the player advance.
            smallConvoButton.interactable = true;
        }
    }
}
