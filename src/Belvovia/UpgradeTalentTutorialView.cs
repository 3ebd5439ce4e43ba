using System;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using MovementEffects;
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia
{
    // View of the talent tutorials (first upgrade, second and third hire): convo bubbles (normal and over a
    // pop-up), the black panel behind the page hint, hand pointers, and the masks on the talent's stat buttons
    // (BUTTON) and on its upgrade price (UPGRADE).
    public class UpgradeTalentTutorialView : MonoBehaviour
    {
        public AcademyViewManager building;

        public GameObject smallBlackPanel;
        public GameObject handPage;
        public GameObject handClaim;
        public GameObject maskingParent;

        public Image maskingButton;
        public Image maskingUpgrade;

        public Text[] smallConvoText, nameText, smallConvoPopUpText, namePopUp;
        public Animator[] smallconvoAnim, smallconvoAnimPopUp;
        public GameObject[] handNext, handNextPopUp;
        public Image[] icon, iconPopUp;

        public Button smallConvoButton;
        public Button skipTextBtn;
        public Button levelUpBtn;
        public Button pageSelectionBtn;

        private GameObject handTap;
        private Animator currentAnim;
        private Text currentText;
        private Transform parent;
        private string currentcontent;
        private bool disableMasking;
        private MaskingTalent masking;
        private Action callback;
        private Tween tween;

        public void pageTutorialOpen()
        {
            smallBlackPanel.SetActive(true);
        }

        public void movetoAcademyTutorial()
        {
            smallBlackPanel.SetActive(false);
            smallConvoButton.gameObject.SetActive(true);
            smallConvoButton.interactable = false;
            SwapText("tutorial_16", false, MaskingTalent.NONE, false);
        }

        public void upgradeTalentTutorial()
        {
            Mask(MaskingTalent.NONE);
            smallConvoButton.gameObject.SetActive(false);
            handTap.SetActive(false);
        }

        public void BackToDefault()
        {
            Timing.KillCoroutines("opentext");
            Timing.KillCoroutines("swaptext");
            if (tween != null) tween.Kill();

            smallBlackPanel.SetActive(false);
            handPage.SetActive(false);
            handClaim.SetActive(false);
            maskingButton.gameObject.SetActive(false);
            maskingUpgrade.gameObject.SetActive(false);
            maskingParent.SetActive(false);
            for (int i = 0; i < smallconvoAnim.Length; i++)
            {
                smallconvoAnim[i].transform.parent.gameObject.SetActive(false);
                handNext[i].SetActive(false);
            }
            for (int i = 0; i < smallconvoAnimPopUp.Length; i++)
            {
                smallconvoAnimPopUp[i].transform.parent.gameObject.SetActive(false);
                handNextPopUp[i].SetActive(false);
            }
            smallConvoButton.gameObject.SetActive(false);
            skipTextBtn.gameObject.SetActive(false);
            currentAnim = null;
        }

        public void openText(string msg, bool director, bool disableMasking, Action callback, TutorialConvo type)
        {
            this.disableMasking = disableMasking;
            this.masking = MaskingTalent.NONE;
            this.callback = callback;
            string content = LocalizationManager.GetTermTranslation("Tutorial/" + msg);
            Animator[] anim = smallconvoAnim;
            Text[] text = smallConvoText;
            GameObject[] hand = handNext;
            Image[] tutorialIcon = icon;
            Text[] tutorialName = nameText;
            if (type == TutorialConvo.POPUP)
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
            tutorialName[0].text = director ? PlayerPersistence.Instance.name.Value : LocalizationManager.GetTermTranslation("Tutorial Variable/CatName");
            handTap = hand[0];
            handTap.SetActive(false);
            parent.gameObject.SetActive(true);
            Timing.KillCoroutines("opentext");
            Timing.RunCoroutine(opentext(anim[0], text[0], content), "opentext");
        }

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
            skipTextBtn.gameObject.SetActive(true);
            tween = text.DOText(content, TutorialPresenter.Instance.textSpeed).OnComplete(() =>
            {
                skipText();
            });
        }

        public void SwapText(string msg, bool director, MaskingTalent masking, bool disableMasking, Action callback = null)
        {
            this.disableMasking = disableMasking;
            this.masking = masking;
            this.callback = callback;
            string content = LocalizationManager.GetTermTranslation("Tutorial/" + msg);
            Animator animOut = smallconvoAnim[0];
            Animator animIn = smallconvoAnim[0];
            for (int i = 0; i < smallconvoAnim.Length; i++)
            {
                if (smallconvoAnim[i].transform.parent.gameObject.activeInHierarchy)
                {
                    animOut = smallconvoAnim[i];
                    smallConvoText[i].gameObject.SetActive(false);
                    handNext[i].SetActive(false);
                    nameText[i].gameObject.SetActive(false);
                }
                else
                {
                    animIn = smallconvoAnim[i];
                    currentText = smallConvoText[i];
                    currentText.text = string.Empty;
                    handTap = handNext[i];
                    nameText[i].gameObject.SetActive(true);
                    nameText[i].text = director ? PlayerPersistence.Instance.name.Value : LocalizationManager.GetTermTranslation("Tutorial Variable/CatName");
                    icon[i].sprite = TutorialPresenter.Instance.Icon(msg);
                    icon[i].SetNativeSize();
                }
            }
            handTap.SetActive(false);
            Timing.KillCoroutines("swaptext");
            Timing.KillCoroutines("opentext");
            Timing.RunCoroutine(swaptext(animOut, animIn, currentText, content), "swaptext");
        }

        IEnumerator<float> swaptext(Animator animOut, Animator animIn, Text nextText, string content)
        {
            smallConvoButton.gameObject.SetActive(!disableMasking);
            smallConvoButton.interactable = false;
            currentText = nextText;
            currentcontent = content;
            animIn.transform.parent.gameObject.SetActive(true);
            skipTextBtn.gameObject.SetActive(false);
            animOut.Play("out");
            if (parent != null && parent != animIn.transform.parent)
            {
                parent.gameObject.SetActive(false);
            }
            animIn.Play("in");
            currentAnim = animIn;
            TutorialPresenter.Instance.playTextSound();
            yield return Timing.WaitForSeconds(0.26f);
            nextText.gameObject.SetActive(true);
            skipTextBtn.gameObject.SetActive(true);
            parent = animIn.transform.parent;
            tween = nextText.DOText(content, TutorialPresenter.Instance.textSpeed).OnComplete(() =>
            {
                skipText();
            });
        }

        // fade the mask of the highlighted part in, and the other one out
        private void Mask(MaskingTalent part)
        {
            Image show = part == MaskingTalent.BUTTON ? maskingButton : part == MaskingTalent.UPGRADE ? maskingUpgrade : null;
            foreach (Image mask in new[] { maskingButton, maskingUpgrade })
            {
                if (mask != show && mask.gameObject.activeInHierarchy)
                {
                    Image m = mask;
                    m.DOFade(0f, 0.133f).OnComplete(() => m.gameObject.SetActive(false));
                }
            }
            maskingParent.SetActive(show != null);
            if (show != null && !show.gameObject.activeInHierarchy)
            {
                show.DOFade(0f, 0f);
                show.gameObject.SetActive(true);
                show.DOFade(0.682f, 0.133f);
            }
        }

        public void CloseText()
        {
            Timing.RunCoroutine(closetext());
        }

        IEnumerator<float> closetext()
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
                for (int i = 0; i < namePopUp.Length; i++)
                {
                    namePopUp[i].gameObject.SetActive(false);
                }
                Mask(MaskingTalent.NONE);
                smallConvoButton.interactable = false;
                skipTextBtn.gameObject.SetActive(false);
                yield return Timing.WaitForSeconds(0.4f);
                parent.gameObject.SetActive(false);
                smallConvoButton.gameObject.SetActive(false);
            }
            else
            {
                smallConvoButton.gameObject.SetActive(false);
                smallConvoButton.interactable = false;
                skipTextBtn.gameObject.SetActive(false);
                yield return 0f;
            }
        }

        public void skipText()
        {
            skipTextBtn.gameObject.SetActive(false);
            Timing.RunCoroutine(skiptext());
        }

        IEnumerator<float> skiptext()
        {
            if (tween != null)
            {
                tween.Kill();
            }
            Timing.KillCoroutines("swaptext");
            Timing.KillCoroutines("opentext");
            currentText.text = currentcontent;
            Mask(masking);
            yield return Timing.WaitForSeconds(TutorialPresenter.Instance.delayHand);
            handTap.SetActive(!disableMasking);
            if (disableMasking && callback != null)
            {
                Action done = callback;
                callback = null;
                done();
            }
            yield return Timing.WaitForSeconds(TutorialPresenter.Instance.delaySkip);
            smallConvoButton.interactable = true;
        }
    }
}
