/*
 * Handles taps on a full-screen button. The first valid tap enters the FSM's menu section, and
 * later taps animate the current building. Whether a tap counts depends on the building number and
 * on flags held by other presenters. Separately, pointer presses from TapAnywhereView raise the
 * static onTapE event through OnTap. The button subscription lives in a CompositeDisposable that
 * is disposed on disable and rebuilt on re-enable.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Belvovia
{
    public class TapAnywherePresenter : MonoBehaviour
    {
        public delegate void TapAnywhereDelegate();
        public static event TapAnywhereDelegate onTapE;

        public TapAnywhereView view;
        public BuildingPresenter[] building;
        public AudioClip buildingFX;

        private FSM FSM
        {
            get
            {
                return Belvovia.FSM.Instance;
            }
        }

        private SelectStudioPresenter studioPresenter
        {
            get
            {
                return SelectStudioPresenter.Instance;
            }
        }

        public void MenuTap()
        {
            if (!Belvovia.FSM.Instance.isMenuSection.Value)
            {
                if(this.CanOpenMenu())
                {
                    // isMenuSection is false in this branch, so this sets it to true.
                    Belvovia.FSM.Instance.isMenuSection.Value = !Belvovia.FSM.Instance.isMenuSection.Value;
                }
            }
            else
            {
                // buildingNumber indexes building directly, so it must stay within the array's
                // range.
                if (this.CanOpenMenu())
                    building[this.FSM.buildingNumber.Value].AnimBuilding();
            }
        }

        bool CanOpenMenu()
        {
            // Building 3 counts only when none of the first three studios is in PROGRESS;
            // buildings 2 and 5 defer to their presenters' canOpenMenu; any other number counts.
            // Example: building 3 with studios[1] in PROGRESS returns false.
            if (Belvovia.FSM.Instance.buildingNumber.Value == 3)
            {
                if (SelectStudioPresenter.Instance.studios[0].status.Value != StudioStatus.PROGRESS &&
                    SelectStudioPresenter.Instance.studios[1].status.Value != StudioStatus.PROGRESS &&
                    SelectStudioPresenter.Instance.studios[2].status.Value != StudioStatus.PROGRESS)
                {
                    return true;
                }
            }
            else if ((Belvovia.FSM.Instance.buildingNumber.Value == 2 && TalentTablePresenter.Instance.canOpenMenu)
                     || (Belvovia.FSM.Instance.buildingNumber.Value == 5 && TVShowTablePresenter.Instance.canOpenMenu)
                     || (Belvovia.FSM.Instance.buildingNumber.Value != 2 && Belvovia.FSM.Instance.buildingNumber.Value != 3 && Belvovia.FSM.Instance.buildingNumber.Value != 5))
            {
                return true;
            }

            return false;
        }

        public void OnTap()
        {
            if (onTapE != null)
            {
                onTapE.Invoke();
            }
        }

        #region initialize

        private CompositeDisposable disposables;
        private bool started;

        private static TapAnywherePresenter instance;
        public static TapAnywherePresenter Instance
        {
            get
            {
                // Unity's bool conversion treats a destroyed instance as false, so a destroyed
                // instance triggers a fresh search.
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(TapAnywherePresenter)) as TapAnywherePresenter;
                }

                return instance;
            }
        }

        void OnEnable()
        {
            disposables = new CompositeDisposable();
            // Unity calls Start only once per object, so after OnDisable has disposed the
            // subscription, a re-enable calls Start directly to subscribe again. On the first
            // enable, started is false and Unity calls Start itself afterwards.
            if (started) Start();
        }
        void OnDisable()
        {
            if (!disposables.IsDisposed)
            {
                disposables.Dispose();
            }
        }

        // Use this for initialization
        void Start()
        {
            started = true;
            view.button.OnClickAsObservable()
                .Subscribe(_ => MenuTap())
                .AddTo(disposables);
        }
        #endregion
    }
}
