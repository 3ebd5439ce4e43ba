/*
 * Shows a small update or restart notice as an FSM state and decides what its single OK button
 * does from the custom data string. "restart" reloads the SplashScreen scene, while "update" or no
 * data opens the app's store listing. Any other string simply pops the popup. Entering also closes
 * the loading popup.
 */
using Syralia.FSM;
using UnityEngine;
using UniRx;
using UnityEngine.SceneManagement;

namespace Belvovia.PopUp
{
    public class UpdatePopUpPresenter : PopUpSmallPresenter
    {
        public UpdatePopUpView view;
        public AudioClip ButtonClick;
        public GameObject Background;
        private static UpdatePopUpPresenter instance;

        public void Init()
        {
            view.Initialize();
        }

        public override void OnEnter(IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
        {
            base.OnEnter(previous, customData, cause, type);
            // Clears subscriptions left from an earlier entry before adding the one for this
            // message, so one click triggers one action.
            disposables.Clear();
            defaultThings.Open();
            LoadingPopUpPresenter.Instance.Close();

            if (customData != null)
            {
                // The same string goes to view.Open unchanged, so the view's text and the button's
                // action follow one value.
                string msg = customData.ToString();
                view.Open(msg);
                if (msg == "restart")
                {
                    view.OkayButton.OnClickAsObservable().Subscribe(_ =>
                    {
                        Restart();
                    }).AddTo(disposables);
                }
                else if (msg == "update")
                {
                    // The background is shown only if this presenter's object is already active.
                    if (gameObject.activeSelf)
                    {
                        Background.SetActive(true);
                    }
                    view.OkayButton.OnClickAsObservable().Subscribe(_ =>
                    {
                        UpdateApp();
                    }).AddTo(disposables);
                }
                else
                {
                    view.OkayButton.OnClickAsObservable().Subscribe(_ =>
                    {
                        finish();
                    }).AddTo(disposables);
                }
            }
            else
            {
                // Null custom data behaves like "update" but does not show the background.
                view.Open("update");
                view.OkayButton.OnClickAsObservable().Subscribe(_ =>
                {
                    UpdateApp();
                }).AddTo(disposables);
            }
        }

        public override void OnExit(TransitionCause cause, TransitionType type)
        {
            base.OnExit(cause, type);
            if (disposables.Count > 0)
            {
                disposables.Clear();
            }
            view.Close();
        }

        private void UpdateApp()
        {
            SoundEffect.Instance.PlaySound(ButtonClick);
            // Opens the app's store listing through Application.OpenURL, which hands the link to
            // the platform outside the game.
            Application.OpenURL("market://details?id=com.ixreria.belvovia");
        }

        private void Restart()
        {
            SoundEffect.Instance.PlaySound(ButtonClick);
            // Loads the SplashScreen scene, replacing the current one.
            SceneManager.LoadScene("SplashScreen");
        }

        private void finish()
        {
            SoundEffect.Instance.PlaySound(ButtonClick);
            FSM.Instance.PopState(TransitionType.PopUp, null);
        }

        /// <summary>
        /// A lazy, cached scene lookup, the same as in the other popup presenters.
        /// </summary>
        public static UpdatePopUpPresenter Instance
        {
            get
            {
                if (!instance)
                {
                    instance = GameObject.FindObjectOfType<UpdatePopUpPresenter>();
                }

                return instance;
            }
        }
    }
}
