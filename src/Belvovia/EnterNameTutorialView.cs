/*
 * Presents the name-entry tutorial as big speech bubbles that alternate between parallel slots.
 * The bigConvoText, bigconvoAnim, nameText, handNext and icon arrays must share indexes. WakeUp
 * starts either the short path (vignette, then the name panel) or the full path (tutorial_0 in
 * slot 0). StartConvo maps the presenter's counter to a page. SwapText fades out the active slot
 * and types into an inactive one. When typing ends, the tap hand shows and the panel button
 * re-enables after delays, or the name panel opens.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections; 
using UniRx;
using DG.Tweening;
using MovementEffects;
using I2.Loc;

namespace Belvovia
{
    public class EnterNameTutorialView : MonoBehaviour
    {
        private Animator currentAnim;
        /// <summary>
        /// currentText and currentcontent are read by skiptext to show the whole message at once.
        /// </summary>
        private Text currentText;
        /// <summary>
        /// Container of the visible bubble; openText and swaptext reassign it and closetext hides
        /// it.
        /// </summary>
        private Transform parent;
        private string currentcontent;

        public GameObject bigConvoPanel;
        /// <summary>
        /// Reassigned by openText and SwapText to the handNext entry of the visible slot.
        /// </summary>
        public GameObject handTap;
        public GameObject AskNamePanel;
        public GameObject directorChar;
        public StudioBuildingView building;

        public Text inputField;
        public Text[] bigConvoText;
        public Text[] nameText;
        public Animator[] bigconvoAnim;
        public GameObject[] handNext;
        public Image[] icon;
        public Animator vignettePanel;
        public InputField field;
        public Button bigConvoPanelBtn; 
        public Button nameBtn;
        public Button skipTextBtn;
        private Tween tween;

        public void pageTutorialOpen()
        {
            building.gameObject.SetActive(false);
        }

        public void WakeUp(bool skipped = false)
        {
            GlobalGameEvent.OnSendDesignTutorial(ProgressionEvent.EnterName);

            vignettePanel.gameObject.SetActive(true);

            bigConvoPanel.SetActive(true);
            // The panel button stays off until skiptext enables it after a page is fully shown.
            bigConvoPanelBtn.interactable = false;
            directorChar.gameObject.SetActive(false);

            if (skipped)
            {
                Timing.RunCoroutine(vignetteAnim());
            }

            Timing.RunCoroutine(convoWakeUp(skipped));
        }

        System.Collections.Generic.IEnumerator<float> convoWakeUp(bool skipped)
        {
            if (skipped)
            {
                // The short path waits 1.5 s before the name panel; the full path waits 2 s before
                // tutorial_0.
                yield return Timing.WaitForSeconds(1.5f);
                AskName();
                yield break;
            }

            yield return Timing.WaitForSeconds(2f);
            openText("tutorial_0", TutorialConvo.BIG);
        }

        public void StartConvo(int counter, bool director = false)
        {
            // Page 1 closes the tutorial_0 bubble and reopens through the vignette; vignetteAnim
            // opens tutorial_1 only when director is true.
            if (counter == 1)
            {
                CloseText();
                Timing.RunCoroutine(vignetteAnim(director));
            }
            else if (counter == 2)
            {
                // Page 2 passes askname, so typing ends with the name panel instead of the tap
                // hand, and no skip button appears.
                SwapText("tutorial_" + counter, director, false, true);
            }
            else if (counter == 3)
            {
                // Page 3 formats its message with the player's name as argument {0}.
                SwapText("tutorial_" + counter, director, true);
            }
            else
            {
                SwapText("tutorial_" + counter, director);
            }
        }

        System.Collections.Generic.IEnumerator<float> vignetteAnim(bool director = false)
        {
            vignettePanel.Play("action");
            yield return Timing.WaitForSeconds(1f);

            if (director)
                openText("tutorial_1", TutorialConvo.BIG,director);
        }

        public void AskName(bool complete = false)
        {
            if (!complete)
                AskNamePanel.SetActive(true);
            else
                AskNamePanel.SetActive(false);
        }

        public void Finish()
        {
            // Resets slot 0's speaker label to the localized cat-name term after the player's name
            // may have been shown there.
            nameText[0].text = LocalizationManager.GetTermTranslation("Tutorial Variable/CatName");
            handTap.SetActive(false);
            bigConvoPanel.SetActive(false);

            GlobalGameEvent.OnSendDesignTutorial(ProgressionEvent.EnterName, true);
        }

        public void skipText()
        {
            skipTextBtn.gameObject.SetActive(false);
            Timing.RunCoroutine(skiptext());
        }

        System.Collections.Generic.IEnumerator<float> skiptext()
        {
            if (tween != null)
                tween.Kill();

            // Both typing coroutines are stopped, because a page may have been started by either
            // openText or SwapText.
            Timing.KillCoroutines("swaptext");
            Timing.KillCoroutines("opentext");

            currentText.text = currentcontent;
            // Next-page taps are allowed only after delayHand plus delaySkip seconds from the
            // moment the full text appears.
            yield return Timing.WaitForSeconds(TutorialPresenter.Instance.delayHand);
            handTap.SetActive(true);

            yield return Timing.WaitForSeconds(TutorialPresenter.Instance.delaySkip);

            bigConvoPanelBtn.interactable = true;
        }

        public void openText(string msg, TutorialConvo type, bool director = false)
        {
            var content = LocalizationManager.GetTermTranslation("Tutorial/" + msg);

            if (type == TutorialConvo.BIG)
            {
                // parent is set only for BIG; any other type keeps the previous container.
                parent = bigConvoText[0].transform.parent;
                currentText = bigConvoText[0];

                // Slot 0 is always the one used here, so its hand becomes the current tap hand.
                handTap = handNext[0];
                handTap.SetActive(false);
            }

            if (director)
            {
                // Director pages show the player's saved name as speaker; the icon is picked by
                // message key in both branches.
                nameText[0].text = PlayerPersistence.Instance.name.Value;
                icon[0].sprite = TutorialPresenter.Instance.Icon(msg);
            }
            else
            {
                nameText[0].text = LocalizationManager.GetTermTranslation("Tutorial Variable/CatName");
                icon[0].sprite = TutorialPresenter.Instance.Icon(msg);
            }

            icon[0].SetNativeSize();

            parent.gameObject.SetActive(true);
            Timing.KillCoroutines("opentext");
            Timing.RunCoroutine(opentext(bigconvoAnim[0], bigConvoText[0], content), "opentext");

        }

        System.Collections.Generic.IEnumerator<float> opentext(Animator anim, Text text, string content)
        {
            // Blocks panel taps while the bubble animates in and types.
            bigConvoPanelBtn.interactable = false;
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

            tween = text.DOText(content, TutorialPresenter.Instance.textSpeed).OnComplete(()=>
            {
                skipText();
            });
        }

        public void CloseText()
        {
            Timing.RunCoroutine(closetext());
        }

        public System.Collections.Generic.IEnumerator<float> closetext()
        {
            // Needs a bubble opened first, since currentAnim, currentText and parent are used
            // without null checks.
            currentAnim.Play("out");
            handTap.SetActive(false);
            currentText.gameObject.SetActive(false);

            // All slot name labels are hidden, since either slot may have been the visible one.
            for (int a = 0; a < nameText.Length; a++)
            {
                nameText[a].gameObject.SetActive(false);
            }

            yield return Timing.WaitForSeconds(0.4f);
            parent.gameObject.SetActive(false);
            skipTextBtn.gameObject.SetActive(false);

        }

        public void SwapText(string msg, bool director, bool name = false, bool askname = false)
        {
            var content = string.Empty;

            if (name)
            {
                content = string.Format(LocalizationManager.GetTermTranslation("Tutorial/" + msg),PlayerPersistence.Instance.name.Value);
            }
            else
            {
                content = LocalizationManager.GetTermTranslation("Tutorial/" + msg);
            }

            Animator anim;
            Animator currentAnimator;

            Text nextText;

            // Slot 0 is the default if the loop finds no inactive or no active slot.
            anim = bigconvoAnim[0];
            currentAnimator = bigconvoAnim[0];
            nextText = bigConvoText[0];

            handTap.SetActive(false);

            // Each slot whose container is active becomes the outgoing animator; each inactive
            // slot is prepared to receive the text, and the last inactive one wins. With slot 0
            // showing, slot 1 gets the text and handTap becomes handNext[1].
            for (int a = 0; a < bigconvoAnim.Length; a++)
            {
                if (bigconvoAnim[a].transform.parent.gameObject.activeInHierarchy)
                {
                    currentAnimator = bigconvoAnim[a];
                    bigConvoText[a].gameObject.SetActive(false);
                    handNext[a].gameObject.SetActive(false);
                    nameText[a].gameObject.SetActive(false);
                }
                else
                {
                    anim = bigconvoAnim[a];
                    nextText = bigConvoText[a];
                    nameText[a].gameObject.SetActive(true);

                    if (name)
                    {
                        // When the name is inserted, the incoming text starts from the tutorial_2
                        // message instead of blank before the new content is typed.
                        nextText.text = LocalizationManager.GetTermTranslation("Tutorial/" + "tutorial_2");
                    }
                    else
                    {
                        nextText.text = string.Empty;
                    }

                    handTap = handNext[a];
                    icon[a].sprite = TutorialPresenter.Instance.Icon(msg);
                    icon[a].SetNativeSize();

                    if (director)
                    {
                        nameText[a].text = PlayerPersistence.Instance.name.Value;
                    }
                    else
                    {
                        nameText[a].text = LocalizationManager.GetTermTranslation("Tutorial Variable/CatName");
                    }
                }
            }

            Timing.KillCoroutines("swaptext");
            Timing.KillCoroutines("opentext");
            // Tagged "swaptext" so skiptext and later swaps can stop it.
            Timing.RunCoroutine(swaptext(currentAnimator, anim, nextText, content, askname), "swaptext");

        }

        public System.Collections.Generic.IEnumerator<float> swaptext(Animator animOut, Animator animIn, Text nextText, string content, bool askname = false)
        {
            bigConvoPanelBtn.interactable = false;
            currentText = nextText;
            currentcontent = content;

            // The incoming slot's container is activated first so its "in" animation can play.
            animIn.transform.parent.gameObject.SetActive(true);
            skipTextBtn.gameObject.SetActive(false);
            animOut.Play("out");
            animIn.Play("in");
            nextText.gameObject.SetActive(true);

            currentAnim = animIn;

            // parent still points at the outgoing slot's container here; it moves to the incoming
            // slot after the wait.
            parent.gameObject.SetActive(false); ;
            TutorialPresenter.Instance.playTextSound();
            yield return Timing.WaitForSeconds(0.26f);

            // Pages that end in the name prompt never show a skip button.
            if (!askname)
                skipTextBtn.gameObject.SetActive(true);

            parent = animIn.transform.parent;

            tween = nextText.DOText(content, TutorialPresenter.Instance.textSpeed).OnComplete(() =>
            {
                skipTextBtn.gameObject.SetActive(false);
                if (askname)
                {
                    AskName();
                }
                else
                {
                    skipText();
                }
            });


        }

    }
}
