using System;
using UnityEngine;
using UniRx;

namespace Belvovia
{
    // The top HUD: currencies on the primary bar, director level and exp on the secondary bar, the fly-to
    // targets of rewards (0 golden ticket, 1 coin, 2 gem, 3 star point) and the side-panel buttons.
    public class TopUIPresenter : MonoBehaviour, InitializerStart
    {
        public TopUIPrimaryView primaryView;
        public TopUISecondaryView secondaryView;
        public TopUITarget[] target;
        public AudioClip ButtonClick;

        private CompositeDisposable disposables = new CompositeDisposable();
        private float expBarWidth;

        private static TopUIPresenter instance;
        public static TopUIPresenter Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType<TopUIPresenter>();
                }
                return instance;
            }
        }

        private PlayerPersistence player { get { return PlayerPersistence.Instance; } }
        private FSM FSM { get { return FSM.Instance; } }

        public void InitStart(Action callback)
        {
            disposables.Clear();
            primaryView.Initialize();
            secondaryView.Initialize();

            player.goldenTicket.Subscribe(v => primaryView.goldenTicketTxt.text = Utility.ToAbbreviation(v)).AddTo(disposables);
            player.coin.Subscribe(v => primaryView.coinTxt.text = Utility.ToAbbreviation(v)).AddTo(disposables);
            player.gem.Subscribe(v => primaryView.gemTxt.text = Utility.ToAbbreviation(v)).AddTo(disposables);
            player.starPoint.Subscribe(v => primaryView.starPointTxt.text = Utility.ToAbbreviation(v)).AddTo(disposables);
            player.exp.Subscribe(_ => RefreshExpAmount()).AddTo(disposables);
            player.currentTotalExp.Subscribe(_ => RefreshExpAmount()).AddTo(disposables);

            primaryView.profileBtn.OnClickAsObservable().Subscribe(_ => OpenPanel(FSM.statePanelProfile)).AddTo(disposables);
            primaryView.settingBtn.OnClickAsObservable().Subscribe(_ => OpenPanel(FSM.statePanelSetting)).AddTo(disposables);
            primaryView.encyclopediaBtn.OnClickAsObservable().Subscribe(_ => OpenPanel(FSM.statePanelEncyclopedia)).AddTo(disposables);

            Open();

            if (callback != null)
            {
                callback();
            }
        }

        private void OpenPanel(IBFSMState panel)
        {
            if (FSM.current != panel)
            {
                SoundEffect.Instance.PlaySound(ButtonClick);
                FSM.PushState(panel, TransitionType.SidePanel);
            }
        }

        public void Open()
        {
            primaryView.OpenMenu();
            secondaryView.OpenMenu();
        }

        public void PrimaryClose()
        {
            primaryView.CloseMenu();
        }

        public void SecondaryClose()
        {
            secondaryView.CloseMenu();
        }

        // director level and the exp bar (exp / exp needed for the next level)
        public void RefreshExpAmount()
        {
            if (expBarWidth == 0f)
            {
                expBarWidth = secondaryView.expBarImg.sizeDelta.x;
            }
            double total = player.currentTotalExp.Value;
            float fill = total > 0 ? (float)Math.Min(1.0, player.exp.Value / total) : 0f;

            secondaryView.directorLevelTxt.text = player.directorLevel.Value.ToString();
            secondaryView.NextlevelText.text = (player.directorLevel.Value + 1).ToString();
            secondaryView.CurrentExp.text = Utility.ToAbbreviation(player.exp.Value, false);
            secondaryView.expBarImg.sizeDelta = new Vector2(expBarWidth * fill, secondaryView.expBarImg.sizeDelta.y);
            secondaryView.expBarLine.anchoredPosition = new Vector2(secondaryView.expBarImg.anchoredPosition.x + expBarWidth * fill, secondaryView.expBarLine.anchoredPosition.y);
        }
    }
}
