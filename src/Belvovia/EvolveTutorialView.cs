/*
 * Shows the tutorial's dialogue bubbles and the talent evolve popup animation. openText and
 * SwapText store the message, callback and masking flag in fields, then start a tagged coroutine
 * that plays the bubble's "in" animation and types the text with DOTween. skipText is reached from
 * the skip button or when typing ends: it shows the full line, runs the callback and enables the
 * tap button. SwapText moves between popup bubble slots, and CloseText reads the same fields to
 * close whichever bubble is current. Coroutines run on MovementEffects.Timing with tags, so later
 * calls can kill earlier ones.
 */
using DG.Tweening;
using Belvovia;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia
{
    public class EvolveTutorialView : MonoBehaviour
    {
        public GameObject smallConvoBlackPanel;
        public GameObject handPage;
        public GameObject handPageStudio;
        public GameObject handClaim;
        public GameObject[] handMovie;

        /// <summary>
        /// Set by openText or SwapText to the hand that marks "tap to continue" for the current
        /// bubble; skiptext and closetext toggle it.
        /// </summary>
        [HideInInspector]
        public GameObject handTap;
        /// <summary>
        /// Set by the presenter to the evolve pointer of the talent in play.
        /// </summary>
        [HideInInspector]
        public GameObject handEvolve;

        public Transform SickAssEvoPopUp;
        public Transform WarmBoyEvoPopUp;

        public Animator evoPopUpAnim;
        public Animator textPopUpAnim;

        public Button pageSelectionBtn;
        public Button pageSelectionBtnStudio;
        public Button claimBtn;
        public Button smallConvoPanelBtn;
        public Button skipTextBtn;
        public Button evoAnimPanel;
        public Button skipAnimPanel;

        public Text sickassTitle;
        public Text sickassStatusReq;
        public Text sickassStat;

        public Text warmTitle;
        public Text warmStatusReq;
        public Text warmStat;

        public Text[] smallConvoText;
        public Text[] nameText, smallConvoPopUpText, namePopUp;

        public Animator[] smallconvoAnim;
        public Animator[] smallconvoAnimPopUp;

        public GameObject[] handNext, handNextPopUp;

        public Image[] icon, iconPopUp;

        /// <summary>
        /// State shared by the open, swap, close and skip steps. Each open or swap overwrites it,
        /// so only the latest bubble can be skipped or closed.
        /// </summary>
        Animator currentAnim;
        Text currentText;
        Transform parent;
        string currentcontent, id;
        /// <summary>
        /// When true, the tap panel is hidden, the callback runs after the text, and the tap hand
        /// stays off. When false, the callback is never run.
        /// </summary>
        bool disableMasking;
        System.Action callback;
        string animName;
        Tween tween;

        public void pageTutorialOpen()
        {
            smallConvoBlackPanel.SetActive(true);
        }

        public void PopUptutorial(string id, int msgId)
        {
            this.id = id;
            openText("tutorial_" + msgId, TutorialConvo.POPUP);
        }

        public void TimeToClaim()
        {
            handClaim.SetActive(true);
        }

        public void FinishStartTutorial()
        {
            CloseText();
        }

        public void Finish()
        {
            handClaim.SetActive(false);
            handEvolve.SetActive(false);
        }

        

        public void AnimateEvoPopUp(string animName)
        {
            // Tagged animevo so that skipAnimEvo can stop it.
            MovementEffects.Timing.RunCoroutine(animateEvoPopUp(animName), "animevo");
        }

        /// <summary>
        /// Records which popup is animating and shows the panel, waits 0.5 s, then triggers both
        /// animators. After 0.3 s more it brings the popup to the front and fills in the localized
        /// title and the required stat, e.g. "≥" plus talent 0's reqPHY. It waits for the clip
        /// length plus 0.3 s, then settles the popup through skipAnimEvo. Any other name gets the
        /// triggers only.
        /// </summary>
        System.Collections.Generic.IEnumerator<float> animateEvoPopUp(string animName)
        {
            this.animName = animName;
            float delay = 0.3f;
            evoAnimPanel.gameObject.SetActive(true);
            yield return MovementEffects.Timing.WaitForSeconds(0.5f);
            evoPopUpAnim.SetTrigger(animName);
            textPopUpAnim.SetTrigger(animName);

            yield return MovementEffects.Timing.WaitForSeconds(delay);

            if(animName == "sickass")
            {
                SickAssEvoPopUp.SetAsLastSibling();
                sickassTitle.text = LocalizationManager.GetTermTranslation("Talent Class/talent_001").ToUpper();
                sickassStatusReq.text = LocalizationManager.GetTermTranslation("Extra/PHYSICAL");
                sickassStat.text = "≥" + TalentTablePresenter.Instance.talents[0].model.reqPHY;
                yield return MovementEffects.Timing.WaitForSeconds(Utility.GetAnimLength(evoPopUpAnim, "SickAssPop") + delay);
                skipAnimEvo();
            }
            else if(animName == "warm")
            {
                WarmBoyEvoPopUp.SetAsLastSibling();
                warmTitle.text = LocalizationManager.GetTermTranslation("Talent Class/talent_002").ToUpper();
                warmStatusReq.text = LocalizationManager.GetTermTranslation("Extra/CHARISMA");
                warmStat.text = "≥" + TalentTablePresenter.Instance.talents[1].model.reqCHA;
                yield return MovementEffects.Timing.WaitForSeconds(Utility.GetAnimLength(evoPopUpAnim, "WarmPop") + delay);
                skipAnimEvo();
            }
        }

        /// <summary>
        /// Stops the animation and leaves the popup named by the last AnimateEvoPopUp as the last
        /// sibling. Its Image material is set to null, so Unity draws it with the default UI
        /// material.
        /// </summary>
        public void skipAnimEvo()
        {
            skipAnimPanel.gameObject.SetActive(false);
            MovementEffects.Timing.KillCoroutines("animevo");

            if (animName == "sickass")
            {
                SickAssEvoPopUp.SetAsLastSibling();
                SickAssEvoPopUp.GetComponent<Image>().material = null;
            }
            else if (animName == "warm")
            {
                WarmBoyEvoPopUp.SetAsLastSibling();
                WarmBoyEvoPopUp.GetComponent<Image>().material = null;

            }
        }

        public void closeEvoAnim()
        {
            evoAnimPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Opens the first bubble of a dialogue. msg is a key under Tutorial/ and also picks the
        /// icon. POPUP uses slot 0 of the popup arrays; other types use slot 0 of the normal
        /// arrays. director shows the player's name instead of the localized cat name, and masking
        /// hides the skip button.
        /// </summary>
        public void openText(string msg, TutorialConvo type, bool director = false, bool masking = false, bool disableMasking = false, System.Action callback = null)
        {
            this.disableMasking = disableMasking;
            this.callback = callback;
            string content = LocalizationManager.GetTermTranslation("Tutorial/" + msg);
            if (type != TutorialConvo.POPUP)
            {
                icon[0].sprite = TutorialPresenter.Instance.Icon(msg);
                icon[0].SetNativeSize();
                parent = smallConvoText[0].transform.parent;
                currentText = smallConvoText[0];
                currentText.gameObject.SetActive(true);
                nameText[0].gameObject.SetActive(true);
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
                // Killing the previous opentext coroutine keeps only one typing coroutine writing
                // at a time.
                MovementEffects.Timing.KillCoroutines("opentext");
                MovementEffects.Timing.RunCoroutine(opentext(smallconvoAnim[0], smallConvoText[0], content, masking), "opentext");
            }
            else
            {
                iconPopUp[0].sprite = TutorialPresenter.Instance.Icon(msg);
                iconPopUp[0].SetNativeSize();
                parent = smallConvoPopUpText[0].transform.parent;
                currentText = smallConvoPopUpText[0];
                currentText.gameObject.SetActive(true);
                namePopUp[0].gameObject.SetActive(true);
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
                MovementEffects.Timing.KillCoroutines("opentext");
                MovementEffects.Timing.RunCoroutine(opentext(smallconvoAnimPopUp[0], smallConvoPopUpText[0], content, masking), "opentext");
            }
        }

        /// <summary>
        /// The tap panel stays non-interactable until skiptext re-enables it. The coroutine waits
        /// 0.26 s for the "in" animation, then types the content over TutorialPresenter.textSpeed
        /// seconds. Completion goes through skipText, so a finished line and a skipped line end the
        /// same way.
        /// </summary>
        System.Collections.Generic.IEnumerator<float> opentext(Animator anim, Text text, string content, bool masking)
        {
            smallConvoPanelBtn.gameObject.SetActive(!disableMasking);
            smallConvoPanelBtn.interactable = false;
            currentText = text;
            text.text = string.Empty;
            currentcontent = content;
            anim.Play("in");
            currentAnim = anim;
            TutorialPresenter.Instance.playTextSound();
            yield return MovementEffects.Timing.WaitForSeconds(0.26f);
            text.gameObject.SetActive(true);
            nameText[0].gameObject.SetActive(true);

            if (!masking)
            {
                skipTextBtn.gameObject.SetActive(true);
            }

            tween = text.DOText(content, TutorialPresenter.Instance.textSpeed)
                .OnComplete(() => {
                    skipText();
                });
        }

        /// <summary>
        /// Moves to the next line in the popup bubbles. Each slot whose parent is active goes out
        /// and hides its text and name. Each inactive slot becomes the target: it is cleared and
        /// given the icon and the cat name. With two slots and slot 0 showing, slot 1 is filled and
        /// slot 0 goes out.
        /// </summary>
        public void SwapText(string msg, bool disableMasking = false, System.Action callback = null)
        {
            this.disableMasking = disableMasking;
            this.callback = callback;
            string content = LocalizationManager.GetTermTranslation("Tutorial/" + msg);
            // Fallbacks used when no slot is active or no slot is inactive.
            Animator animIn = smallconvoAnim[0];
            Animator animOut = smallconvoAnim[0];

            Animator[] anims = smallconvoAnimPopUp;
            Text[] texts = smallConvoPopUpText;
            GameObject[] hands = handNextPopUp;
            Image[] icons = iconPopUp;
            Text[] names = namePopUp;


            for (int i = 0; i < anims.Length; i++)
            {
                if (anims[i].transform.parent.gameObject.activeInHierarchy)
                {
                    animOut = anims[i];
                    texts[i].gameObject.SetActive(false);
                    handNext[i].gameObject.SetActive(false);
                    names[i].gameObject.SetActive(false);
                }
                else
                {
                    animIn = anims[i];
                    currentText = texts[i];
                    texts[i].text = string.Empty;
                    handTap = hands[i];
                    names[i].gameObject.SetActive(true);
                    icons[i].sprite = TutorialPresenter.Instance.Icon(msg);
                    icons[i].SetNativeSize();
                    names[i].text = LocalizationManager.GetTermTranslation("Tutorial Variable/CatName");
                }
            }
            handTap.SetActive(false);
            MovementEffects.Timing.KillCoroutines("swaptext");
            MovementEffects.Timing.KillCoroutines("opentext");
            MovementEffects.Timing.RunCoroutine(swaptext(animOut, animIn, currentText, content, disableMasking), "swaptext");
        }

        /// <summary>
        /// Shows the incoming slot, plays "out" and "in" together, and hides the bubble recorded in
        /// parent by the last open or swap. After 0.26 s it shows the text and skip button, records
        /// the new parent and types the content.
        /// </summary>
        System.Collections.Generic.IEnumerator<float> swaptext(Animator animOut, Animator animIn, Text nextText, string content, bool disableMasking)
        {
            this.disableMasking = disableMasking;
            smallConvoPanelBtn.gameObject.SetActive(!disableMasking);
            smallConvoPanelBtn.interactable = false;
            currentText = nextText;
            currentcontent = content;
            animIn.transform.parent.gameObject.SetActive(true);

            skipTextBtn.gameObject.SetActive(false);

            animOut.Play("out");
            animIn.Play("in");
            currentAnim = animIn;
            parent.gameObject.SetActive(false);
            TutorialPresenter.Instance.playTextSound();
            yield return MovementEffects.Timing.WaitForSeconds(0.26f);
            nextText.gameObject.SetActive(true);

            skipTextBtn.gameObject.SetActive(true);

            parent = animIn.transform.parent;

            tween = nextText.DOText(content, TutorialPresenter.Instance.textSpeed)
                .OnComplete(() => {
                    skipText();
                });
        }

        public void CloseText()
        {
            MovementEffects.Timing.RunCoroutine(closetext());
        }

        /// <summary>
        /// With a bubble shown, it plays the bubble's "out" animation and at once hides every name,
        /// the hand, the text and the skip button; only after 0.4 s does it hide the bubble and the
        /// tap panel. namePopUp must be at least as long as nameText. With no bubble, it only hides
        /// the buttons.
        /// </summary>
        System.Collections.Generic.IEnumerator<float> closetext()
        {
            if (currentAnim != null)
            {
                currentAnim.Play("out");
                for (int i = 0; i < nameText.Length; i++)
                {
                    nameText[i].gameObject.SetActive(false);
                    namePopUp[i].gameObject.SetActive(false);
                }
                handTap.SetActive(false);
                currentText.gameObject.SetActive(false);
                smallConvoPanelBtn.interactable = false;
                skipTextBtn.gameObject.SetActive(false);
                yield return MovementEffects.Timing.WaitForSeconds(0.4f);
                parent.gameObject.SetActive(false);
                smallConvoPanelBtn.gameObject.SetActive(false);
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
        /// Handles the skip button and is also called when each typed line ends.
        /// </summary>
        public void skipText()
        {
            skipTextBtn.gameObject.SetActive(false);
            MovementEffects.Timing.RunCoroutine(skiptext());
        }

        /// <summary>
        /// Kills the tween without completing it, so its OnComplete does not call skipText again,
        /// and stops any open or swap coroutine before writing the whole line. After delayHand it
        /// runs the callback (only when disableMasking is set) or shows the tap hand. After a
        /// further delaySkip it enables the tap panel, so taps cannot arrive before the full line
        /// is shown.
        /// </summary>
        System.Collections.Generic.IEnumerator<float> skiptext()
        {
            if (tween != null)
            {
                tween.Kill();
            }
            MovementEffects.Timing.KillCoroutines("swaptext");
            MovementEffects.Timing.KillCoroutines("opentext");
            currentText.text = currentcontent;            
            yield return MovementEffects.Timing.WaitForSeconds(TutorialPresenter.Instance.delayHand);
            if (disableMasking && callback != null)
            {
                callback();
            }
            handTap.SetActive(!disableMasking);
            yield return MovementEffects.Timing.WaitForSeconds(TutorialPresenter.Instance.delaySkip);
            smallConvoPanelBtn.interactable = true;
        }
    }
}
