/*
 * Drives the tutorial dialogue on two panel sets, a small conversation panel and a pop-up panel,
 * each made of parallel arrays of text, name, icon, hand and animator objects indexed by slot.
 * openText fills slot 0 of one set and starts the opentext coroutine, while SwapText plays out and
 * in animations between pop-up slots and starts swaptext. Both type the line with a DOTween tween
 * whose completion calls skipText, which completes the line, optionally runs the stored callback
 * and re-enables the conversation button. The fields currentText, currentcontent, currentAnim,
 * parent, handTap, disableMasking and callback carry the active panel between these calls, so
 * openText must run before SwapText, skipText or CloseText.
 */
using DG.Tweening;
using MovementEffects;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Belvovia.PopUp;

namespace Belvovia
{
    public class FirstMatchingTutorialView : MonoBehaviour
    {
        public LaunchingView launching;
        [HideInInspector]
        public GameObject handTap;
        [HideInInspector]
        public GameObject handTapPopUp;
        public GameObject handPage;
        public GameObject smallBlackPanel;


        [Space]
        public Text[] smallConvoText;
        public Text[] nameText;
        public Text[] smallConvoTextPopUp;
        public Text[] nameTextPopUp;
        public Animator[] smallconvoAnim;
        public Animator[] smallConvoAnimPopUp;
        public GameObject[] handNext;
        public GameObject[] handNextPopUp;
        public Image[] icon;
        public Image[] iconPopUp;
        public Button smallConvoButton;
        public Button skipTextBtn;
        public Button claimBtn;
        public Button pageSelectionBtn;
        /// <summary>
        /// State of the panel now shown, written by openText, SwapText and their coroutines, and
        /// read by skiptext and closetext.
        /// </summary>
        private Animator currentAnim;
        private Text currentText;
        private Transform parent;
        private string currentcontent;
        /// <summary>
        /// When true, the conversation button and next-hand stay hidden, and the stored callback
        /// runs once the text completes.
        /// </summary>
        private bool disableMasking;
        private System.Action callback;

        /// <summary>
        /// Typing tween of the current line; skiptext kills it so a skipped line is not typed
        /// again.
        /// </summary>
        Tween tween;
        public void openText(string msg, bool director = false, bool masking = false, bool disableMasking = false, System.Action callback = null, TutorialConvo convo = TutorialConvo.POPUP)
        {
            this.disableMasking = disableMasking;
            this.callback = callback;
            string tutorialText = I2.Loc.LocalizationManager.GetTermTranslation("Tutorial/" + msg);
            // Any convo other than POPUP, such as NORMAL, uses the small conversation panel;
            // POPUP, the default, uses the pop-up panel. Both branches use slot 0.
            if (convo != TutorialConvo.POPUP)
            {

                icon[0].sprite = TutorialPresenter.Instance.Icon(msg);
                icon[0].SetNativeSize();

                parent = smallConvoText[0].transform.parent;
                currentText = smallConvoText[0];
                currentText.gameObject.SetActive(true);
                nameText[0].gameObject.SetActive(true);
                handTap = handNext[0];
                // director shows the player's name as the speaker; otherwise the localized
                // Tutorial Variable/CatName term is shown.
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
                // Killing the tagged coroutine first keeps only one opening sequence running if
                // openText is called again within the 0.26 s delay.
                Timing.KillCoroutines("opentext");
                Timing.RunCoroutine(opentext(smallconvoAnim[0], smallConvoText[0], tutorialText, masking), "opentext");
            }
            else
            {
                iconPopUp[0].sprite = TutorialPresenter.Instance.Icon(msg);
                iconPopUp[0].SetNativeSize();
                parent = smallConvoTextPopUp[0].transform.parent;
                currentText = smallConvoTextPopUp[0];
                currentText.gameObject.SetActive(true);
                nameTextPopUp[0].gameObject.SetActive(true);
                handTap = handNextPopUp[0];
                if (director)
                {
                    nameTextPopUp[0].text = PlayerPersistence.Instance.name.Value;
                }
                else
                {
                    nameTextPopUp[0].text = I2.Loc.LocalizationManager.GetTermTranslation("Tutorial Variable/CatName");
                }
                handTap.SetActive(false);
                parent.gameObject.SetActive(true);
                Timing.KillCoroutines("opentext");
                Timing.RunCoroutine(opentext(smallConvoAnimPopUp[0], smallConvoTextPopUp[0], tutorialText, masking), "opentext");
            }
        }
        IEnumerator<float> opentext(Animator anim, Text text, string content, bool masking)
        {
            // The button is not interactable until skiptext re-enables it, so a tap during typing
            // cannot advance the dialogue.
            smallConvoButton.gameObject.SetActive(!this.disableMasking);
            smallConvoButton.interactable = false;
            currentText = text;
            text.text = string.Empty;
            currentcontent = content;
            anim.Play("in");
            currentAnim = anim;
            TutorialPresenter.Instance.playTextSound();

            // Waits for the in animation before the text is revealed and typed.
            yield return Timing.WaitForSeconds(0.26f);
            text.gameObject.SetActive(true);
            nameText[0].gameObject.SetActive(true);
            // With masking the skip button stays hidden, so the line can only play out in full.
            if (!masking)
            {
                skipTextBtn.gameObject.SetActive(true);
            }
            // The line is typed over textSpeed seconds, and on completion it goes through
            // skipText, the same path as a manual skip.
            tween = text.DOText(content, TutorialPresenter.Instance.textSpeed).OnComplete(() =>
            {
                skipText();
            });

            yield break;
        }
        public void SwapText(string msg, Studio studio, bool director)
        {
            // The term is formatted with the first featured entry's clas value as {0} and the
            // genre name as {1}; featuring must hold at least one entry.
            string tutorialText = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("Tutorial/" + msg), studio.featuring.Value[0].clas.Value, studio.genre.Value.name);
            // Both default to slot 0 so they have a value even if no slot reaches the matching
            // branch below.
            Animator nextAnim = smallConvoAnimPopUp[0];
            Animator currAnim = smallConvoAnimPopUp[0];

            Animator[] stackedAnim = smallConvoAnimPopUp;
            Text[] stackedText = smallConvoTextPopUp;
            GameObject[] stackhandNext = handNextPopUp;
            Image[] stackedIcon = iconPopUp;
            Text[] stackedname = nameTextPopUp;
            // handTap still refers to the previous panel's hand, so an earlier openText must have
            // set it.
            handTap.SetActive(false);
            // The slot whose panel is active becomes the outgoing one and each inactive slot is
            // prepared as incoming; with two slots the dialogue alternates between them, and with
            // more the last inactive slot wins.
            for (int i = 0; i < stackedAnim.Length; i++)
            {
                if (stackedAnim[i].transform.parent.gameObject.activeInHierarchy)
                {
                    currAnim = stackedAnim[i];
                    stackedText[i].gameObject.SetActive(false);
                    handNext[i].gameObject.SetActive(false);
                    stackedname[i].gameObject.SetActive(false);
                }
                else
                {
                    nextAnim = stackedAnim[i];
                    currentText = stackedText[i];
                    stackedText[i].text = string.Empty;
                    stackedname[i].gameObject.SetActive(true);
                    handTap = stackhandNext[i];

                    stackedIcon[i].sprite = TutorialPresenter.Instance.Icon(msg);
                    stackedIcon[i].SetNativeSize();
                    if (director)
                    {
                        stackedname[i].text = PlayerPersistence.Instance.name.Value;
                    }
                    else
                    {
                        stackedname[i].text = I2.Loc.LocalizationManager.GetTermTranslation("Tutorial Variable/CatName");
                    }

                }
            }
            // Both tags are killed so neither a pending open nor a pending swap can type into a
            // panel after this swap starts.
            Timing.KillCoroutines("swaptext");
            Timing.KillCoroutines("opentext");
            Timing.RunCoroutine(swaptext(currAnim, nextAnim, currentText, tutorialText), "swaptext");
        }

        IEnumerator<float> swaptext(Animator animOut, Animator animIn, Text nextText, string content)
        {

            smallConvoButton.interactable = false;
            currentText = nextText;
            currentcontent = content;
            // The incoming panel is shown before the old parent is hidden; parent keeps pointing
            // at the previous panel until the wait ends.
            animIn.transform.parent.gameObject.SetActive(true);
            skipTextBtn.gameObject.SetActive(false);
            animOut.Play("out");
            parent.gameObject.SetActive(false);
            animIn.Play("in");
            skipTextBtn.gameObject.SetActive(false);
            currentAnim = animIn;
            TutorialPresenter.Instance.playTextSound();

            yield return Timing.WaitForSeconds(0.26f);
            nextText.gameObject.SetActive(true);
            // Unlike opentext, this shows the skip button whatever masking was used.
            skipTextBtn.gameObject.SetActive(true);
            parent = animIn.transform.parent;
            tween = nextText.DOText(content, TutorialPresenter.Instance.textSpeed).OnComplete(() =>
            {
                skipText();
            });

            yield break;
        }

        public void CloseText()
        {
            // closetext runs without a tag, so the tagged kills elsewhere cannot cancel a close in
            // progress.
            Timing.RunCoroutine(closetext());
        }
        IEnumerator<float> closetext()
        {
            // currentAnim is null only if no line was ever opened; then only the buttons are
            // hidden.
            if (currentAnim != null)
            {
                currentAnim.Play("out");
                // Loops over the length of nameText but also indexes nameTextPopUp, so the pop-up
                // array must be at least as long.
                for (int i = 0; i < nameText.Length; i++)
                {
                    nameText[i].gameObject.SetActive(false);
                    nameTextPopUp[i].gameObject.SetActive(false);
                }
                handTap.SetActive(false);
                currentText.gameObject.SetActive(false);
                // Waits 0.4 s for the out animation before the panel is hidden.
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
                yield return 0f;
            }
            yield break;
        }
        public void skipText()
        {
            skipTextBtn.gameObject.SetActive(false);
            Timing.RunCoroutine(skiptext());
        }
        IEnumerator<float> skiptext()
        {
            // Killing the tween without completing it stops typing without firing OnComplete
            // again, and killing both tagged coroutines cancels a line still inside its 0.26 s
            // delay.
            if (tween != null)
            {
                tween.Kill();
            }
            Timing.KillCoroutines("swaptext");
            Timing.KillCoroutines("opentext");
            // The full line is shown at once from currentcontent.
            currentText.text = currentcontent;
            yield return Timing.WaitForSeconds(TutorialPresenter.Instance.delayHand);
            // With disableMasking the stored callback takes the place of the next-hand prompt; for
            // example, the presenter's tutorial_29 line moves on to BacktoAcademy here.
            if (this.disableMasking && callback != null)
            {
                callback();

            }
            // The hand appears only when the conversation button is in use.
            handTap.SetActive(!this.disableMasking);
            yield return Timing.WaitForSeconds(TutorialPresenter.Instance.delaySkip);
            // The button becomes tappable only after delayHand plus delaySkip seconds.
            smallConvoButton.interactable = true;
        }
    }
}
