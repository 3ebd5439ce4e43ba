/*
 * Runs the store building's tutorial dialogue. movetoStoreTutorial locks horizontal building
 * scrolling and opens the first line through openText. Callers then advance the dialogue with
 * SwapText, which alternates between the panels in smallconvoAnim and types each line with a
 * DOTween text tween inside MEC coroutines tagged "opentext" and "swaptext". skipText completes a
 * line at once; when disableMasking was set, it hands over to ScrollTutorial, whose swipe hint
 * invokes the stored callback after five seconds. Finish stops the hint, restores scrolling,
 * closes the dialogue and reports store progression. The fields currentText, currentcontent,
 * currentAnim, parent and handTap carry the active panel between these calls.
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
    public class StoreTutorialView : MonoBehaviour
    {
        public StoreViewManager building;

        /// <summary>
        /// Tap hint for the panel on screen. openText and SwapText replace it with an entry of
        /// handNext, so any inspector value is overwritten once a line opens.
        /// </summary>
        public GameObject handTap;
        public GameObject handStore;
        public GameObject pageSelectionAnim;

        public GameObject swipeUpAnim;
        public Text[] smallConvoText;
        public Text[] nameText;

        public Animator[] smallconvoAnim;


        public GameObject[] handNext;

        public Image[] icon;

        public Button smallConvoButton;
        public Button skipTextBtn;

        /// <summary>
        /// Null until a line has been opened; closetext uses this to choose between animating the
        /// panel out and only hiding the buttons.
        /// </summary>
        private Animator currentAnim;
        private Text currentText;
        /// <summary>
        /// Container of the visible panel. swaptext hides it before switching, so openText must
        /// have set it before the first SwapText.
        /// </summary>
        private Transform parent;
        /// <summary>
        /// Full text of the line being typed, which skiptext writes out at once.
        /// </summary>
        private string currentcontent;

        public ScrollRect scroll;

        /// <summary>
        /// Set by SwapText and invoked by EndTutorial five seconds after the swipe hint starts.
        /// </summary>
        private Action callback;
        /// <summary>
        /// When true, the current line hides the advance button, and skiptext starts the swipe hint
        /// instead of showing the tap hand.
        /// </summary>
        private bool disableMasking;
        
        
        /// <summary>
        /// tween types the current line; tweenHand loops the swipe hand and is killed by Finish.
        /// </summary>
        private Tween tween, tweenHand;

        public void pageTutorialOpen()
        {
            pageSelectionAnim.SetActive(true);
        }

        public void movetoStoreTutorial()
        {
            smallConvoButton.gameObject.SetActive(true);

            pageSelectionAnim.SetActive(false);
            // Blocks swiping between buildings for the length of the tutorial; Finish turns it
            // back on.
            BuildingScrollSnap.Instance.rect.GetComponent<ScrollRect>().horizontal = false;

            // Stays locked until opentext has typed the line and waited delaySkip.
            smallConvoButton.interactable = false;

            if (!FSM.Instance.isMenuSection.Value)
            {
                FSM.Instance.isMenuSection.Value = true;
            }

            openText("tutorial_39");
        }

        public void ScrollTutorial()
        {
            handStore.SetActive(true);
            swipeUpAnim.SetActive(true);

            // Moves the hand to local y 124 over 1.16 s and restarts endlessly (-1 loops) until
            // Finish kills the tween.
            tweenHand = handStore.transform.DOLocalMoveY(124f, 1.16f).SetLoops(-1);

            // Tagged so that Finish can cancel it before the callback fires.
            Timing.RunCoroutine(EndTutorial(), "endscroll");
        }

        IEnumerator<float> EndTutorial()
        {
            yield return Timing.WaitForSeconds(5f);
            
            callback();
        }


        public void Finish()
        {
            // Cancels a pending EndTutorial so the callback cannot fire after the tutorial has
            // ended.
            Timing.KillCoroutines("endscroll");

            if (tweenHand != null) tweenHand.Kill();
            
            swipeUpAnim.SetActive(false);
            BuildingScrollSnap.Instance.rect.GetComponent<ScrollRect>().horizontal = true;

            handStore.SetActive(false);

            CloseText();

            GlobalGameEvent.OnSendDesignTutorial(ProgressionEvent.Store);
        }

        public void openText(string msg, bool director = false)
        {
            // Terms live under the Tutorial category, so msg "tutorial_39" reads
            // "Tutorial/tutorial_39".
            var localize = LocalizationManager.GetTermTranslation($"Tutorial/{msg}");
            icon[0].sprite = TutorialPresenter.Instance.Icon(msg);
            icon[0].SetNativeSize();
            // The first panel's container is kept so that a later swaptext or closetext can hide
            // it.
            parent = smallConvoText[0].transform.parent;

            currentText = smallConvoText[0];

            currentText.gameObject.SetActive(true);
            nameText[0].gameObject.SetActive(true);

            handTap = handNext[0];

            // director shows the player's stored name as speaker; otherwise the localized CatName
            // term is used.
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

            // Cancels a line that is still typing, so two coroutines never write the same panel.
            Timing.KillCoroutines("opentext");

            Timing.RunCoroutine(opentext(smallconvoAnim[0], smallConvoText[0], localize), "opentext");
        }

        private IEnumerator<float> opentext(Animator anim, Text text, string content)
        {
            smallConvoButton.gameObject.SetActive(true);

            smallConvoButton.interactable = false;

            currentText = text;

            // Cleared first so that the typing tween builds the line from nothing.
            text.text = string.Empty;

            currentcontent = content;

            anim.Play("in");

            currentAnim = anim;

            TutorialPresenter.Instance.playTextSound();

            // Gives the "in" animation 0.26 s before the text appears.
            yield return Timing.WaitForSeconds(0.26f);

            text.gameObject.SetActive(true);

            nameText[0].gameObject.SetActive(true);

            skipTextBtn.gameObject.SetActive(true);

            // DOText reveals content over textSpeed seconds; the skip button is offered only while
            // typing runs.
            tween = text.DOText(content, TutorialPresenter.Instance.textSpeed).OnComplete(() => { skipTextBtn.gameObject.SetActive(false); });


            // Counted from the start of typing. With textSpeed 2 and delayHand 0.5, the hand
            // appears 2.5 s later (2.76 s after the call), and the button unlocks delaySkip after
            // that.
            yield return Timing.WaitForSeconds(TutorialPresenter.Instance.delayHand + TutorialPresenter.Instance.textSpeed);

            handTap.SetActive(true);

            yield return Timing.WaitForSeconds(TutorialPresenter.Instance.delaySkip);

            smallConvoButton.interactable = true;
        }

        /// <summary>
        /// Fills whichever panel is hidden with msg and queues swaptext to animate from the visible
        /// panel to it. Every array here is indexed by the loop over smallconvoAnim, so
        /// smallConvoText, handNext, nameText and icon need at least as many entries.
        /// </summary>
        public void SwapText(string msg, bool director, bool disableMasking = false, Action callback = null)
        {
            this.disableMasking = disableMasking;
            this.callback = callback;
            
            var localize = LocalizationManager.GetTermTranslation($"Tutorial/{msg}");

            var animOut = smallconvoAnim[0];
            var animIn = smallconvoAnim[0];
            var anims = smallconvoAnim;
            var texts = smallConvoText;
            var hands = handNext;
            var icons = icon;


            var names = nameText;

            for (var i = 0; i < anims.Length; i++)
            {
                // A panel whose container is active is the one on screen: its text, hand and name
                // are hidden. Every other panel is filled for the next line and becomes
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

                    handTap.gameObject.SetActive(false);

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
            

            handTap.SetActive(false);

            // Both tags are killed so that an earlier open or swap cannot keep typing over the new
            // line.
            Timing.KillCoroutines("swaptext");
            Timing.KillCoroutines("opentext");

            // The locals are passed crosswise: the on-screen panel's animator (local animIn) fills
            // swaptext's animOut parameter and plays "out", while the prepared panel plays "in".
            Timing.RunCoroutine(swaptext(animIn, animOut, currentText, localize), "swaptext");
        }

        private IEnumerator<float> swaptext(Animator animOut, Animator animIn, Text nextText, string content)
        {
            // Hidden entirely under disableMasking, so the player cannot advance while the swipe
            // hint runs.
            smallConvoButton.gameObject.SetActive(!disableMasking);

            smallConvoButton.interactable = false;

            currentText = nextText;

            currentcontent = content;

            animIn.transform.parent.gameObject.SetActive(true);

            skipTextBtn.gameObject.SetActive(false);

            animOut.Play("out");
            // parent still holds the previous panel's container here; it is pointed at the new
            // container only after the delay below.
            parent.gameObject.SetActive(false);


            animIn.Play("in");
            skipTextBtn.gameObject.SetActive(false);


            currentAnim = animIn;

            TutorialPresenter.Instance.playTextSound();

            yield return Timing.WaitForSeconds(0.26f);

            nextText.gameObject.SetActive(true);



            skipTextBtn.gameObject.SetActive(true);

            parent = animIn.transform.parent;


            // When typing ends, skipText is run automatically, so every swapped line finishes
            // through skiptext.
            tween = nextText.DOText(content, TutorialPresenter.Instance.textSpeed).OnComplete(() =>
            {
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
            // Hidden at once so that a second press cannot start another skiptext.
            skipTextBtn.gameObject.SetActive(false);

            Timing.RunCoroutine(skiptext());
        }

        private IEnumerator<float> skiptext()
        {
            // Killing the tween and both typing coroutines stops them from later overwriting the
            // text or re-enabling the hand and button; the full line is then written directly.
            if (tween != null) tween.Kill();
            Timing.KillCoroutines("swaptext");
            Timing.KillCoroutines("opentext");
            currentText.text = currentcontent;

            yield return Timing.WaitForSeconds(TutorialPresenter.Instance.delayHand);

            // With disableMasking the swipe hint starts here, and its callback follows five
            // seconds later.
            if (disableMasking)
            {
               ScrollTutorial();
            }
                
                  
            handTap.SetActive(!disableMasking);
            yield return Timing.WaitForSeconds(TutorialPresenter.Instance.delaySkip);

            // Only now can the player advance to the next line.
            smallConvoButton.interactable = true;
        }
    }
}
