/*
 * Drives one floating tap label that is reused from a pool. Play fills in the text, icon, outline
 * colour and font from the bonus state, the building number and whether a coin chance fired. It
 * then tweens the label up and slightly right with DOTween and schedules Stop to hide it. Hiding
 * the object is what marks it free for TalentLevelUpEffectCollection to reuse, so Initialize must
 * run once before the first Play.
 */
using UnityEngine.UI;
using UnityEngine;
using Belvovia.Bonus;
using DG.Tweening;
using System.Collections.Generic;
using MovementEffects;

namespace Belvovia
{
    public class Effect : MonoBehaviour
    {
        Coroutine coroutine;
        public Text TapText;
        public Outline[] outline;
        Color CurrentColor;
        Vector3 enlargeSize;
        public Image icon;
        public Sprite academyIcon;
        public Sprite defaultIcon;
        public Sprite showIcon;
        public Sprite tapChanceIcon;
        public Color defaultColor;
        public Color tapEffectColor;
        public Color academyDefaultColor;
        public Color academyEffectColor;
        public Color tvShowDefaultColor;
        public Color tvShowEffectColor;
        public Color tapChanceDefaultColor;
        public Color tapChanceEffectColor;
        public Font TapEffectFont;
        public Font defaultFont;
        public Animator anim;


        /// <summary>
        /// Hides the object so the pool treats it as idle.
        /// </summary>
        public void Initialize()
        {
            enlargeSize = new Vector3(1.25f, 1.25f, 1.25f);
            gameObject.SetActive(false);
        }

        public void Play(float xx = 0, float yy = 0, bool coinChance = false)
        {
            // Starts as a minus sign plus the summed tap value with one decimal. For example, tap
            // 2 and TapBonus 0.5 give "-2.5". The coin-chance branches replace this text.
            TapText.text = "-" + (TapEffectCollection.Instance.tap + BonusPresenter.Instance.TapBonus).ToString("F1");
            gameObject.SetActive(true);
            // These are the defaults for a plain tap: a 0.9 s float with a rise picked between 0.6
            // and 0.9 units.
            float duration = .9f;
            float range = .9f;
            // Both coordinates must be non-zero for the effect to move. A zero in either one keeps
            // the position left from the previous use.
            if (xx != 0 && yy != 0)
                transform.position = new Vector3(xx, yy, transform.position.z);

            // The true branch uses the default colours and font and plays the pop tween only for a
            // coin chance. The false branch uses the effect colours and TapEffectFont, and always
            // pops.
            if (BonusPresenter.Instance.tapBonusFinish)
            {
                if (coinChance)
                {
                    CurrentColor = tapChanceDefaultColor;
                    icon.sprite = tapChanceIcon;
                    TapText.text = "+" + StoreTablePresenter.Instance.GetWorthCoin((float)SelectStudioPresenter.Instance.goldfingerPerk.amount).ToAbbreviation(false);
                    anim.Play("LongFadeOut");
                    // Scales up to 1.25 over 0.15 s, then back to 1 over 0.45 s. The rise becomes
                    // 1.2–1.5 units over 2.9 s.
                    transform.DOScale(new Vector3(1.25f, 1.25f, 1.25f), .15f).OnComplete(() => { transform.DOScale(new Vector3(1f, 1f, 1f), .45f); });
                    duration = 2.9f;
                    range = 1.5f;
                }
                else
                {
                    // Building numbers other than 2, 3 and 5 set no icon, colour or animation, so
                    // the look from the previous use carries over.
                    if (FSM.Instance.buildingNumber.Value == 2)
                    {
                        anim.Play("FadeOut");
                        icon.sprite = academyIcon;
                        CurrentColor = academyDefaultColor;
                    }
                    else if (FSM.Instance.buildingNumber.Value == 3)
                    {
                        anim.Play("FadeOut");
                        icon.sprite = defaultIcon;
                        CurrentColor = defaultColor;
                    }
                    else if (FSM.Instance.buildingNumber.Value == 5)
                    {
                        anim.Play("FadeOut");
                        icon.sprite = showIcon;
                        CurrentColor = tvShowDefaultColor;
                    }
                }
                for (int i = 0; i < outline.Length; i++)
                {
                    outline[i].effectColor = CurrentColor;
                }
                TapText.font = defaultFont;
            }
            else
            {
                // Reset on every play, because the coin-chance case below widens it to 1.3.
                enlargeSize = new Vector3(1.25f, 1.25f, 1.25f);
                if (coinChance)
                {
                    CurrentColor = tapChanceEffectColor;
                    icon.sprite = tapChanceIcon;
                    TapText.text = "+" + StoreTablePresenter.Instance.GetWorthCoin((float)SelectStudioPresenter.Instance.goldfingerPerk.amount).ToAbbreviation(false);
                    enlargeSize = new Vector3(1.3f, 1.3f, 1.3f);
                    anim.Play("LongFadeOut");
                    // Range becomes 2.9, so the rise is picked between 2.6 and 2.9 units over 2.9
                    // s.
                    range = duration = 2.9f;
                }
                else
                {
                    if (FSM.Instance.buildingNumber.Value == 2)
                    {
                        icon.sprite = academyIcon;
                        CurrentColor = academyEffectColor;
                        anim.Play("FadeOut");
                    }
                    else if (FSM.Instance.buildingNumber.Value == 3)
                    {
                        icon.sprite = defaultIcon;
                        CurrentColor = tapEffectColor;
                        anim.Play("FadeOut");
                    }
                    else if (FSM.Instance.buildingNumber.Value == 5)
                    {
                        icon.sprite = showIcon;
                        CurrentColor = tvShowEffectColor;
                        anim.Play("FadeOut");
                    }
                }
                for (int i = 0; i < outline.Length; i++)
                {
                    outline[i].effectColor = CurrentColor;
                }
                TapText.font = TapEffectFont;
                transform.DOScale(enlargeSize, .15f).OnComplete(() => { transform.DOScale(new Vector3(1f, 1f, 1f), .45f); });
            }

            // Hiding comes 0.1 s after the move ends, which returns this instance to the pool.
            Timing.RunCoroutine(Stop(duration + .1f), "Stop");
            // Targets are measured from the current position. With the defaults, starting at y = 1
            // ends somewhere between y = 1.6 and 1.9.
            transform.DOMoveY(transform.position.y + Random.Range(range - .3f, range), duration, false);
            transform.DOMoveX(transform.position.x + Random.Range(0, .2f), duration, false);
        }

        IEnumerator<float> Stop(float delay)
        {
            yield return Timing.WaitForSeconds(delay);
            this.gameObject.SetActive(false);
        }
    }
}
