/*
 * Shows the research factory tutorial's dialogue boxes, pointer hands and star-point mask for
 * ResearchFactoryTutorialPresenter. openText types a localized line into the first box. SwapText
 * hides the open box, types the next line into an inactive one, and can raise the star mask once
 * typing ends. Lines end through skipText, which fills in the text and, after configured delays,
 * shows the next-hand, runs a stored callback and enables the dialogue button; opentext also does
 * these steps itself on a timer. The other methods toggle the page hint, the loot-box hand and the
 * building scroll lock.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using MovementEffects;

namespace Belvovia
{
    public class ResearchFactoryTutorialView : MonoBehaviour
    {
        public ResearchViewManager building;
        /// <summary>
        /// openText and SwapText replace this with the hand of the box in use.
        /// </summary>
        public GameObject handTap;
        public GameObject handLootbox;
        public GameObject pageSelectionAnim;
        public Image maskingPanel;

        /// <summary>
        /// These arrays run in parallel: index i of each belongs to one dialogue box, and SwapText
        /// walks them by the animator array's length.
        /// </summary>
        public Text[] smallConvoText;
        public Text[] nameText;
        public Animator[] smallconvoAnim;
        public GameObject[] handNext;
        public Image[] icon;
        public Text StarTextMasking;

        public Button smallConvoPanelBtn;
        public Button skipTextBtn;
        public Button lootBoxButton;
        public Button claimBtn;

        /// <summary>
        /// Null until a line has been opened; closetext then only hides the buttons.
        /// </summary>
        private Animator currentAnim;
        private Text currentText;
        private Transform parent;
        private string currentcontent;

        /// <summary>
        /// When true, the dialogue button and next-hand stay hidden and skiptext runs callback.
        /// Only SwapText sets it, so openText lines keep the last swap's value.
        /// </summary>
        private bool disableMasking;
        private System.Action callback;

        private Tween tween;

        public void pageTutorialOpen()
        {
            pageSelectionAnim.SetActive(true);
        }

        /// <summary>
        /// Hides the page hint, shows the dialogue button unclickable, locks horizontal building
        /// scroll and forces the menu section on. It then opens tutorial_45, the presenter
        /// counter's start value.
        /// </summary>
        public void movetoResearchTutorial()
        {
            pageSelectionAnim.SetActive(false);
            smallConvoPanelBtn.gameObject.SetActive(true);
            smallConvoPanelBtn.interactable = false;
            BuildingScrollSnap.Instance.rect.GetComponent<ScrollRect>().horizontal = false;
            if (!FSM.Instance.isMenuSection.Value)
            {
                FSM.Instance.isMenuSection.Value = true;
            }
            openText("tutorial_45", false);
        }

        public void OpenCrateTutorial()
        {
            handLootbox.SetActive(true);
        }

        /// <summary>
        /// Closes the dialogue, unlocks the scrolling locked by movetoResearchTutorial and hides
        /// the loot-box hand.
        /// </summary>
        public void finishOpenCrateTutorial()
        {
            CloseText();
            BuildingScrollSnap.Instance.rect.GetComponent<ScrollRect>().horizontal = true;
            handLootbox.SetActive(false);
        }

        public void Finish()
        {
            CloseText();
        }

        /// <summary>
        /// Uses only the index 0 box; director picks the player's stored name over the localized
        /// cat name. Killing "opentext" first makes a repeat call restart typing.
        /// </summary>
        public void openText(string msg, bool director = false)
        {
            string content = I2.Loc.LocalizationManager.GetTermTranslation("Tutorial/" + msg);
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
                nameText[0].text = I2.Loc.LocalizationManager.GetTermTranslation("Tutorial Variable/CatName");

            }
            handTap.SetActive(false);
            parent.gameObject.SetActive(true);
            Timing.KillCoroutines("opentext");
            Timing.RunCoroutine(opentext(smallconvoAnim[0],smallConvoText[0], content), "opentext");
        }

        /// <summary>
        /// Plays the in animation, waits 0.26 s, then types over textSpeed seconds; the tween's
        /// completion only hides the skip button. The coroutine then waits delayHand + textSpeed
        /// before showing the hand, and delaySkip more before enabling the button. With textSpeed 2
        /// and delayHand 0.5, the hand appears 2.76 s after the call. If skipped first, skiptext
        /// kills this coroutine and takes over.
        /// </summary>
        IEnumerator<float> opentext(Animator anim, Text text, string content)
        {
            smallConvoPanelBtn.gameObject.SetActive(true);
            smallConvoPanelBtn.interactable = false;
            currentText = text;
            text.text = string.Empty;
            currentcontent = content;
            anim.Play("in");
            skipTextBtn.gameObject.SetActive(true);
            currentAnim = anim;
            TutorialPresenter.Instance.playTextSound();
            yield return Timing.WaitForSeconds(0.26f);
            text.gameObject.SetActive(true);
            nameText[0].gameObject.SetActive(true);
            tween = text.DOText(content, TutorialPresenter.Instance.textSpeed, true).OnComplete(() =>
            {
                skipTextBtn.gameObject.SetActive(false);
            });
            yield return Timing.WaitForSeconds(TutorialPresenter.Instance.delayHand + TutorialPresenter.Instance.textSpeed);
            handTap.SetActive(true);
            yield return Timing.WaitForSeconds(TutorialPresenter.Instance.delaySkip);
            smallConvoPanelBtn.interactable = true;
        }

        /// <summary>
        /// Stores disableMasking and callback for skiptext, and fades a visible star mask out over
        /// 0.133 s before hiding it and its parent. A box whose animator parent is active is
        /// treated as outgoing, and its text, hand and name are hidden. An inactive box becomes
        /// incoming with icon, empty text, cat name and hand. textOut ends up holding the incoming
        /// animator and reaches swaptext as animIn.
        /// </summary>
        public void SwapText(string msg, bool masking, bool disableMasking = false, System.Action callback =null)
        {
            this.disableMasking = disableMasking;
            this.callback = callback;
            if (maskingPanel.gameObject.activeInHierarchy)
            {
                maskingPanel.DOFade(0, 0.133f).OnComplete(() =>
                {
                    maskingPanel.gameObject.SetActive(false);
                    maskingPanel.transform.parent.gameObject.SetActive(false);
                });
            }
            string content = I2.Loc.LocalizationManager.GetTermTranslation("Tutorial/" + msg);
            Animator textOut = smallconvoAnim[0];
            Animator anim = smallconvoAnim[0];
            Animator[] textsmallconvo = smallconvoAnim;
            Text[] text = smallConvoText;
            GameObject[] textHand = handNext;
            Image[] tutorialIcon = icon;
            Text[] tutorialName = nameText;

            for (int i = 0; i < textsmallconvo.Length; i++)
            {
                if (textsmallconvo[i].transform.parent.gameObject.activeInHierarchy)
                {
                    anim = textsmallconvo[i];
                    text[i].gameObject.SetActive(false);
                    handNext[i].gameObject.SetActive(false);
                    tutorialName[i].gameObject.SetActive(false);
                }
                else
                {
                    textOut = textsmallconvo[i];
                    currentText = text[i];
                    text[i].text = string.Empty;
                    handTap = textHand[i];
                    tutorialName[i].gameObject.SetActive(true);
                    tutorialIcon[i].sprite = TutorialPresenter.Instance.Icon(msg);
                    tutorialIcon[i].SetNativeSize();
                    tutorialName[i].text = I2.Loc.LocalizationManager.GetTermTranslation("Tutorial Variable/CatName");
                }
            }
            handTap.SetActive(false);
            // Killing both tags keeps a pending opentext or an earlier swap from typing or showing
            // the hand after this swap.
            Timing.KillCoroutines("swaptext");
            Timing.KillCoroutines("opentext");
            Timing.RunCoroutine(swaptext(anim, textOut, currentText, content, masking), "swaptext");
        }

        /// <summary>
        /// Shows the incoming container, plays the out and in animations and hides the previous
        /// container at once; parent moves to the new box only after the 0.26 s wait. The skip
        /// button is hidden for that wait and reappears only for unmasked lines.
        /// </summary>
        IEnumerator<float> swaptext(Animator animOut, Animator animIn, Text nextText, string content, bool masking)
        {
            smallConvoPanelBtn.gameObject.SetActive(!disableMasking);
            smallConvoPanelBtn.interactable = false;
            currentText = nextText;
            currentcontent = content;
            animIn.transform.parent.gameObject.SetActive(true);
            animOut.Play("out");
            parent.gameObject.SetActive(false);
            animIn.Play("in");
            skipTextBtn.gameObject.SetActive(false);
            currentAnim = animIn;
            TutorialPresenter.Instance.playTextSound();
            yield return Timing.WaitForSeconds(0.26f);
            nextText.gameObject.SetActive(true);
            if (!masking)
            {
                skipTextBtn.gameObject.SetActive(true);
            }
            parent = animIn.transform.parent;
            tween = nextText.DOText(content, TutorialPresenter.Instance.textSpeed, true).OnComplete(() =>
            {
                // The mask is reset to alpha 0, then the current star points are written and it
                // fades to 0.628 over 0.133 s; the next SwapText fades it out.
                if (masking)
                {
                    maskingPanel.DOFade(0, 0);
                    maskingPanel.transform.parent.gameObject.SetActive(true);
                    this.StarTextMasking.text = PlayerPersistence.Instance.starPoint.Value.ToString();
                    maskingPanel.gameObject.SetActive(true);
                    maskingPanel.DOFade(0.628f, 0.133f);
                }
                skipText();
            });
        }

        public void CloseText()
        {
            Timing.RunCoroutine(closetext());
        }

        /// <summary>
        /// After a line was opened, plays out and hides the hand, the text and every name label,
        /// then hides the container and both buttons 0.4 s later. If no line was opened, it only
        /// hides the buttons.
        /// </summary>
        public IEnumerator<float> closetext()
        {
            if (currentAnim != null)
            {
                currentAnim.Play("out");
                handTap.SetActive(false);
                currentText.gameObject.SetActive(false);
                for (int i = 0; i < nameText.Length; i++)
                {
                    nameText[i].gameObject.SetActive(false);
                }

                yield return Timing.WaitForSeconds(0.4f);
                parent.gameObject.SetActive(false);
                smallConvoPanelBtn.gameObject.SetActive(false);
                smallConvoPanelBtn.interactable = false;
                skipTextBtn.gameObject.SetActive(false);
            }
            else
            {
                smallConvoPanelBtn.gameObject.SetActive(false);
                smallConvoPanelBtn.interactable = false;
                skipTextBtn.gameObject.SetActive(false);
                yield return 0.0f;
            }
        }

        /// <summary>
        /// Reached from the skip button and from swaptext's tween completion; hiding the skip
        /// button first stops a second press.
        /// </summary>
        public void skipText()
        {
            skipTextBtn.gameObject.SetActive(false);
            Timing.RunCoroutine(skiptext());
        }

        /// <summary>
        /// Kills the tween and both coroutines, which also stops an opentext still waiting, then
        /// writes the full line. After delayHand, callback runs if disableMasking is set, and the
        /// hand shows only when it is not. After delaySkip the button becomes clickable, though its
        /// object stays hidden under disableMasking.
        /// </summary>
        IEnumerator<float> skiptext()
        {
            if(tween != null)
            {
                tween.Kill();
            }
            Timing.KillCoroutines("swaptext");
            Timing.KillCoroutines("opentext");
            currentText.text = currentcontent;
            yield return Timing.WaitForSeconds(TutorialPresenter.Instance.delayHand);
            if (disableMasking && callback != null)
            {
                callback();
            }
            handTap.SetActive(!disableMasking);
            yield return Timing.WaitForSeconds(TutorialPresenter.Instance.delaySkip);
            smallConvoPanelBtn.interactable = true;
        }
    }

}
