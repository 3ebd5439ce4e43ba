/*
 * Drives the prominence tutorial's dialogue boxes and pointer hints. openText fills the first box
 * of either the normal or the pop-up set and types a localized line with a DOTween typewriter.
 * SwapText then hides the open box and types the next line into an inactive one, and can raise a
 * dim mask over the prominence button or the golden ticket details. Every line ends in skipText,
 * whether it is skipped or finishes typing; skipText shows the full line, then the next-hand hint
 * and a clickable dialogue button after configured delays. The other public methods toggle hands,
 * panels and building scrolling for each tutorial step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using MovementEffects;

namespace Belvovia
{
    public class ProminenceTutorialView : MonoBehaviour
    {

        public TrophyBuildingView building;
        public TrophyTableView trophyView;
        
        public GameObject smallBlackPanel;
        /// <summary>
        /// openText and SwapText overwrite this with the hand of the box in use, so once a dialogue
        /// opens it no longer holds the inspector value.
        /// </summary>
        public GameObject handTap;
        public GameObject handPage;
        public GameObject pageSelectionAnim;
        public GameObject ButtonProminence;
        public GameObject maskingParent;

        public GameObject handClaimGoldenTicket;
        public GameObject handClaimTrophy;

        /// <summary>
        /// These arrays run in parallel: index i of each text, name, animator, hand and icon array
        /// belongs to the same dialogue box, and SwapText walks them by the animator array's
        /// length.
        /// </summary>
        public Text[] smallConvoText;
        public Text[] nameText;
        public Text[] smallConvoPopUpText;
        public Text[] namePopUp;
        public Text[] whiteText;
        public Animator[] smallconvoAnim;
        public Animator[] smallconvoAnimPopUp;
        public GameObject[] handNext;
        public GameObject[] handNextPopUp;
        public Image[] icon;
        public Image[] iconPopUp;
        public Image maskingGoldenDetail;
        public Image maskingButton;
        /// <summary>
        /// Stays null until a line has been opened; closetext uses that to choose between playing
        /// the out animation and only hiding buttons.
        /// </summary>
        private Animator currentAnim;
        private Text currentText;
        /// <summary>
        /// Container of the box on screen; swaptext hides it before repointing it at the incoming
        /// box.
        /// </summary>
        private Transform parent;
        /// <summary>
        /// Full text of the current line, written into currentText at once when typing is skipped.
        /// </summary>
        private string currentcontent;


        public GameObject[] handExchangeTrophy;

        public Button smallConvoButton;
        public Button claimTrophyBtn;
        public Button exchangeTrophyBtn;
        public Button pageSelectionBtn;
        public Button claimGoldenTicketBtn;
        public Button skipTextBtn;


        /// <summary>
        /// When true, the dialogue button and next-hand stay hidden and skiptext runs callback
        /// instead, so the player moves on through other UI rather than by tapping the dialogue.
        /// </summary>
        private bool disableMasking;
        private Action callback;

        /// <summary>
        /// Typewriter tween of the latest line; skiptext kills it so typing cannot continue after
        /// the line is filled in.
        /// </summary>
        private Tween tween;

        public void pageTutorialOpen()
        {
            pageSelectionAnim.SetActive(true);
        }

        /// <summary>
        /// Reports the prominence tutorial with false and shows the dialogue button, which stays
        /// unclickable until a line finishes. It also locks horizontal scrolling of the building
        /// strip and forces the menu section on; Finish unlocks the scrolling.
        /// </summary>
        public void movetoTrophyTutorial()
        {
            GlobalGameEvent.OnSendDesignTutorial(ProgressionEvent.Prominence, false);
            smallConvoButton.gameObject.SetActive(true);
            smallConvoButton.interactable = false;
            BuildingScrollSnap.Instance.rect.GetComponent<ScrollRect>().horizontal = false;
            if (!FSM.Instance.isMenuSection.Value)
            {
                FSM.Instance.isMenuSection.Value = true;    
            }
        }

        public void ForceToTrophy()
        {
            smallBlackPanel.SetActive(true);
            handPage.SetActive(true);
        }

        /// <summary>
        /// Hides the black panel and page hand, keeps scrolling locked and shows every
        /// exchange-trophy hand.
        /// </summary>
        public void BuyGoldenTicketTutorial()
        {
            smallBlackPanel.SetActive(false);
            handPage.SetActive(false);
            BuildingScrollSnap.Instance.rect.GetComponent<ScrollRect>().horizontal = false;
            for (int i = 0; i < handExchangeTrophy.Length; i++)
            {
                handExchangeTrophy[i].SetActive(true);
            }
        }

        /// <summary>
        /// Hides the exchange hands and unlocks the horizontal scrolling that earlier steps locked.
        /// </summary>
        public void Finish()
        {
            for (int i = 0; i < handExchangeTrophy.Length; i++)
            {
                handExchangeTrophy[i].SetActive(false);
            }
            BuildingScrollSnap.Instance.rect.GetComponent<ScrollRect>().horizontal = true;
        }


        /// <summary>
        /// Resets disableMasking and callback on each call, so values from an earlier line do not
        /// carry over. The line comes from "Tutorial/" + msg; POPUP switches every array to the
        /// pop-up set, and only index 0 of the chosen set is used.
        /// </summary>
        public void openText(string msg, TutorialConvo type = TutorialConvo.NORMAL, bool director=false, bool disableMasking = false, Action callback= null)
        {
            this.disableMasking = disableMasking;
            this.callback = callback;
            string content = I2.Loc.LocalizationManager.GetTermTranslation("Tutorial/"+msg);
            Animator[] anim = smallconvoAnim;
            Text[] text = smallConvoText;
            GameObject[] hand = handNext;
            Image[] tutorialIcon = icon;
            Text[] tutorialName = nameText;
            if(type == TutorialConvo.POPUP)
            {
                anim = smallconvoAnimPopUp;
                text = smallConvoPopUpText;
                hand = handNextPopUp;
                tutorialIcon = iconPopUp;
                tutorialName = namePopUp;
            }
            tutorialIcon[0].sprite = TutorialPresenter.Instance.Icon(msg);
            tutorialIcon[0].SetNativeSize();
            parent = text[0].transform.parent;
            currentText = text[0];
            currentText.gameObject.SetActive(true);
            tutorialName[0].gameObject.SetActive(true);
            handTap = hand[0];
            // With director the speaker is the player's stored name; otherwise it is the localized
            // cat-name term.
            if (director)
            {
                tutorialName[0].text = PlayerPersistence.Instance.name.Value;
            }
            else
            {
                tutorialName[0].text = I2.Loc.LocalizationManager.GetTermTranslation("Tutorial Variable/CatName");

            }
            handTap.SetActive(false);
            parent.gameObject.SetActive(true);
            // Killing the tagged coroutine first makes a second call restart the line instead of
            // running two typewriters at once.
            Timing.KillCoroutines("opentext");
            Timing.RunCoroutine(opentext(anim[0],text[0], content),"opentext");
        }

        /// <summary>
        /// Clears the text, plays the in animation and sound, and waits 0.26 s. It then types the
        /// line over textSpeed seconds, and on completion calls skipText, the same path a skip
        /// takes.
        /// </summary>
        IEnumerator<float> opentext(Animator anim, Text text, string content)
        {
            smallConvoButton.gameObject.SetActive(!disableMasking);
            smallConvoButton.interactable = false;
            currentText = text;
            text.text = string.Empty;
            currentcontent = content;
            anim.Play("in");
            currentAnim = anim;
            TutorialPresenter.Instance.playTextSound();
            yield return Timing.WaitForSeconds(0.26f);
            text.gameObject.SetActive(true);
            nameText[0].gameObject.SetActive(true);
            skipTextBtn.gameObject.SetActive(true);
            tween = text.DOText(content, TutorialPresenter.Instance.textSpeed, true).OnComplete(() =>
            {
                skipText();
            });
        }

        /// <summary>
        /// Uses the same localization, set choice and disableMasking/callback reset as openText. A
        /// box whose animator's parent is active is treated as outgoing, and its text, hand and
        /// name are hidden. An inactive box becomes incoming and gets the icon, empty text, cat
        /// name and hand. With two boxes and box 0 open, box 0 goes out and box 1 comes in. textOut
        /// ends up holding the incoming animator and is passed to swaptext as animIn.
        /// </summary>
        public void SwapText(string msg, maskingProminence masking, TutorialConvo type = TutorialConvo.NORMAL, bool disableMasking = false, Action callback = null)
        {
            this.callback = callback;
            this.disableMasking = disableMasking;
            string content = I2.Loc.LocalizationManager.GetTermTranslation("Tutorial/" + msg);
            Animator textOut = smallconvoAnim[0];
            Animator anim = smallconvoAnim[0];
            Animator[] textsmallconvo = smallconvoAnim;
            Text[] text = smallConvoText;
            GameObject[] textHand = handNext;
            Image[] tutorialIcon = icon;
            Text[] tutorialName = nameText;
            if (type == TutorialConvo.POPUP)
            {
                textsmallconvo = smallconvoAnimPopUp;
                text = smallConvoPopUpText;
                textHand = handNextPopUp;
                tutorialIcon = iconPopUp;
                tutorialName = namePopUp;
            }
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
                    tutorialName[i].gameObject.SetActive(true);                 
                    handTap = textHand[i];
                    tutorialIcon[i].sprite = TutorialPresenter.Instance.Icon(msg);
                    tutorialIcon[i].SetNativeSize();
                    tutorialName[i].text = I2.Loc.LocalizationManager.GetTermTranslation("Tutorial Variable/CatName");
                }
            }
            handTap.SetActive(false);
            // Killing both tags keeps a pending opentext or an earlier swap from starting a
            // typewriter after this swap.
            Timing.KillCoroutines("swaptext");
            Timing.KillCoroutines("opentext");
            Timing.RunCoroutine(swaptext(anim,textOut, currentText, content, masking),"swaptext");
        }

        /// <summary>
        /// Shows the incoming container and plays the out and in animations, while hiding the
        /// previous container at once. parent is repointed only after the 0.26 s wait.
        /// </summary>
        IEnumerator<float> swaptext(Animator animOut, Animator animIn, Text nextText, string content, maskingProminence masking)
        {
            smallConvoButton.gameObject.SetActive(!disableMasking);
            smallConvoButton.interactable = false;
            currentText = nextText;
            currentcontent = content;
            animIn.transform.parent.gameObject.SetActive(true);
            animOut.Play("out");
            parent.gameObject.SetActive(false);
            animIn.Play("in");
            currentAnim = animIn;
            TutorialPresenter.Instance.playTextSound();
            // Only NONE turns the skip button on here; masked lines leave it as skipText last set
            // it.
            if (masking == maskingProminence.NONE)
            {
                skipTextBtn.gameObject.SetActive(true);
            }
            yield return Timing.WaitForSeconds(0.26f);
            nextText.gameObject.SetActive(true);
            parent = animIn.transform.parent;
            tween = nextText.DOText(content, TutorialPresenter.Instance.textSpeed, true).OnComplete(() =>
            {
                // Masks change only when typing ends. PROMINENCEBUTTON resets the button mask to
                // alpha 0, fades it to 0.682 over 0.133 s and shows the prominence button.
                // GOLDENTICKETDETAIL hides that button, fades its mask out, fades the golden
                // detail mask in and copies three trophy table labels into the white texts. Any
                // other value fades out a visible golden detail mask and then hides the masking
                // parent.
                if(masking == maskingProminence.PROMINENCEBUTTON)
                {
                    maskingParent.SetActive(true);
                    maskingButton.DOFade(0, 0);
                    maskingButton.gameObject.SetActive(true);
                    maskingButton.DOFade(0.682f, 0.133f); 
                    ButtonProminence.SetActive(true);
                }
                else if(masking == maskingProminence.GOLDENTICKETDETAIL)
                {
                    ButtonProminence.SetActive(false);
                    maskingButton.DOFade(0, 0.133f).OnComplete(() =>
                    {
                        maskingButton.gameObject.SetActive(false);
                    });
                    maskingGoldenDetail.DOFade(0,0);
                    maskingGoldenDetail.gameObject.SetActive(true);
                    maskingGoldenDetail.DOFade(0.682f, 0.133f);
                    whiteText[0].transform.parent.gameObject.SetActive(true);
                    whiteText[0].text = trophyView.nextMilestoneMultiplierTxt.text;
                    whiteText[1].text = trophyView.milestoneMultiplierTxt.text;
                    whiteText[2].text = trophyView.goldenTicketTxt.text;
                }else if (maskingGoldenDetail.gameObject.activeInHierarchy)
                {
                    maskingGoldenDetail.DOFade(0, 0.133f).OnComplete(()=> {
                        maskingParent.SetActive(false);
                    });
                }
                skipText();
            });
        }

        public void CloseText()
        {
            Timing.RunCoroutine(closetext());
        }

        /// <summary>
        /// After a line has been opened, plays out, hides the hand, the text and every name label,
        /// and fades a visible golden detail mask. It hides the container and both buttons 0.4 s
        /// later; before any line, it only hides the buttons.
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
                if (maskingGoldenDetail.gameObject.activeInHierarchy)
                {
                    maskingGoldenDetail.DOFade(0, 0.133f).OnComplete(() => {
                        maskingParent.SetActive(false);
                    });
                }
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
                yield return 0.0f;
            }
            
        }

        /// <summary>
        /// Shared end of every line, reached by the skip button and by a typewriter completing; the
        /// skip button is hidden first so it cannot fire twice.
        /// </summary>
        public void skipText()
        {
            skipTextBtn.gameObject.SetActive(false);
            Timing.RunCoroutine(skiptext());
        }

        /// <summary>
        /// Kills the tween and both typing coroutines, which also stops a typewriter not yet
        /// started, then writes the full line. After delayHand the next-hand appears, unless
        /// disableMasking is set, in which case callback runs instead. After a further delaySkip
        /// the dialogue button becomes clickable, so a tap needs delayHand + delaySkip seconds
        /// after the fill-in.
        /// </summary>
        IEnumerator<float> skiptext()
        {
            if (tween != null) {
                tween.Kill();
            }
            
            Timing.KillCoroutines("swaptext");
            Timing.KillCoroutines("opentext");
            currentText.text = currentcontent;
            yield return Timing.WaitForSeconds(TutorialPresenter.Instance.delayHand);
            handTap.SetActive(!disableMasking);
            if (disableMasking && callback != null)
            {
                callback();
            }
            yield return Timing.WaitForSeconds(TutorialPresenter.Instance.delaySkip);
            smallConvoButton.interactable = true;
        }
    }

}
