/*
 * Fills and animates the compensation popup from persisted keys. If "compensate/finish" is absent,
 * the popup shows the waiting texts formatted with Database.World.compensationReward; otherwise it
 * shows the final texts. A stored temporary gem amount fills gemNumber. Open also starts an
 * endless bounce on the exclamation mark, and Close stops that bounce and puts the mark back. Open
 * must therefore run before Close.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;

namespace Belvovia.PopUp
{
    public class CompensationPopupView : MonoBehaviour
    {
        public Button OkayButton;
        public Text titleText;
        public Text infoText;
        public Text buttonText;
        public Text gemNumber;
        const string compensateKey = "compensate/finish";
        const string compensateTempGem = "compensate/tempGem";

        public Transform exclamation;
        Sequence exclamationSequence;
        Vector3 localpos;

        public void Initialize()
        {            
            gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            gameObject.SetActive(false);
        }

        public void Open()
        {
            gameObject.SetActive(true);

            bool waitCompensation = false;

            // A missing finish key means the compensation is still pending.
            if (!Persistence.Exists(compensateKey))
            {
                waitCompensation = true;
            }
            titleText.text = LocalizationManager.GetTermTranslation("UI/POPUP_COMPENSATION_TITLE");
            TextGenerator titleGenerator = titleText.cachedTextGenerator;
            Rect titleRect = titleText.rectTransform.rect;
            if (!waitCompensation)
            {                
                infoText.text = LocalizationManager.GetTermTranslation("UI/POPUP_COMPENSATION_INFO");
                buttonText.text = LocalizationManager.GetTermTranslation("UI/POPUP_COMPENSATION_BUTTON");
            }
            else
            {
                // The world value fills {0} in both the waiting info term and the waiting button
                // term.
                int day = Database.World.compensationReward;
                infoText.text = string.Format(LocalizationManager.GetTermTranslation("UI/POPUP_COMPENSATION_INFO_WAIT"), day);
                buttonText.text = string.Format(LocalizationManager.GetTermTranslation("UI/POPUP_COMPENSATION_BUTTON_WAIT"), day);
            }

            // Without a stored amount, gemNumber keeps the text it already had.
            if (Persistence.Exists(compensateTempGem))
            {
                double gem = Persistence.LoadFromString<double>(compensateTempGem);
                gemNumber.text = string.Format(LocalizationManager.GetTermTranslation("UI/POPUP_COMPENSATION_GEM"), gem);
            }

            gameObject.transform.DOScale(1.2f, 0.1f).OnComplete(() =>
            {
                gameObject.transform.DOScale(1.0f, 0.1f);
            });

            // The starting position is saved so that Close can undo the bounce.
            localpos = exclamation.transform.localPosition;
            exclamationSequence = DOTween.Sequence();
            // Loops forever until Close kills the sequence. The mark jumps to 50 units above its
            // start, then to 50 below, two hops of height 10 over 0.3 s for each leg, with z
            // forced to 0.
            exclamationSequence.SetLoops(-1);
            exclamationSequence.Append(exclamation.DOLocalJump(new Vector3(localpos.x, localpos.y + 50, 0), 10, 2, 0.3f).SetEase(Ease.InOutSine));
            exclamationSequence.Append(exclamation.DOLocalJump(new Vector3(localpos.x, localpos.y - 50, 0), 10, 2, 0.3f).SetEase(Ease.OutSine));
        }

        public void Close()
        {
            gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            gameObject.SetActive(false);
            // The sequence is killed before the position reset, so a running tween cannot move the
            // mark again afterwards.
            exclamationSequence.Kill();
            exclamation.localPosition = localpos;
        }
    }
}
