/*
 * Shows one saved booster in the research table: Open fills its count, rarity tint and team icon
 * and binds the profile button, which pushes the profile state with that booster; Close drops the
 * binding.
 */
using System;
using UnityEngine;
using UniRx;
using UnityEngine.UI;
using DG.Tweening;
using Belvovia.PopUp;

namespace Belvovia
{
    public class ResearchItemView : MonoBehaviour
    {
        public BoosterModel booster;
        public Image Icon;
        public Image[] rarityColor;
        public Text level;
        public Button profileBtn;

        private CompositeDisposable disposable;

        private void Awake()
        {
            disposable = new CompositeDisposable();
        }

        public void Open()
        {
            level.text = booster.count.ToString();
            for (int i = 0; i < (rarityColor.Length); i++)
            {
                // The tint is read from Booster.RarityColor by the rarity's integer value, so that
                // array needs an entry for every rarity used.
                rarityColor[i].color = Booster.Instance.RarityColor[(int)booster.rarity];
            }
            Icon.sprite = Utility.GetIcon("Icon/Item/" + booster.boosterTeam);
            // Clearing before subscribing keeps repeated Open calls from stacking click handlers;
            // Clear disposes old subscriptions but leaves the container usable.
            disposable.Clear();
            profileBtn.OnClickAsObservable().Subscribe(_ => OpenProfile()).AddTo(disposable);
        }

        public void Close()
        {
            if (!disposable.IsDisposed)
            {
                disposable.Clear();
            }

        }

        private void OpenProfile()
        {
            FSM.Instance.PushState(FSM.Instance.stateResearchFactoryProfile, TransitionType.Building, booster);
        }
    }
}
