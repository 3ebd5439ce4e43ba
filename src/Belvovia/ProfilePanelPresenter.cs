/*
 * Drives the side profile panel. It fills the view's revenue and director-level texts, wires the
 * panel's buttons each time the state machine enters this state, and slides the profile and
 * achievement sub-panels in and out. Google Play login and logout go through GameServiceManager
 * when the button is pressed. The cloud sign-in path goes through ParseAgent, whose callbacks only
 * set the logindone and fetchdata flags; FixedUpdate then reads those flags and either loads the
 * cloud save or shows one error popup. A lazily found static instance lets other code reach the
 * presenter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belvovia;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using GameSparks.Core;
using UnityEngine.UI;
using Belvovia.Achievements;
using Parse;
using DG.Tweening;

namespace Belvovia
{
    public class ProfilePanelPresenter : SidePanelPresenter, Bedivere.FSM.IBFSMState, InitializerAwake, InitializerStart
    {
        public ProfilePanelView view;
        public ProfileDetailView profile;
        public AchievementView achievement;

        /// <summary>
        /// Set by onLoginGpDone when the cloud sign-in succeeded or the user was already logged in.
        /// FixedUpdate reads it together with logindone to choose between loading the cloud save
        /// and showing an error.
        /// </summary>
        private bool fetchdata;
        /// <summary>
        /// Raised whenever a sign-in step finishes, whether it succeeded or not; FixedUpdate clears
        /// it and acts once for each raise.
        /// </summary>
        private bool logindone;

        public GameObject LoadingScreen;

        private PlayerPersistence player { get { return PlayerPersistence.Instance; } }

        public int currentRewardIndex;

        private bool updated;

		/// <summary>
		/// True once the sign-in flow has shown its error popup. It blocks further popups until
		/// delayLogin resets it or loginGooglePlayServices clears it for a new attempt.
		/// </summary>
		BoolReactiveProperty error = new BoolReactiveProperty(false);

        public void InitAwake(Action callback)
        {
            this.InitializeView(view);

            if (callback != null) callback();
        }

        public void InitStart(Action callback)
        {
            // TakeUntilDisable ends this subscription when the GameObject is disabled. Until then,
            // each new TotalRevenue value is shown in abbreviated form.
            player.TotalRevenue.TakeUntilDisable(gameObject).Subscribe(w =>
            {
                view.Revenue.text = Utility.ToAbbreviation(w, false);
            });

            if (callback != null) callback();
        }

        /// <summary>
        /// Shows the current director level, then scans Database.DirectorLevel in order and takes
        /// the first entry whose level is above TotalDirector as the next reward. For example, with
        /// entry levels 5, 10 and 20 and TotalDirector 12, the entry for 20 supplies the level, the
        /// upper-cased unlock title and the icon. If no entry is above TotalDirector, the
        /// next-reward widgets keep their previous contents.
        /// </summary>
        private void LevelTexts()
        {
            view.CurrentLevel.text = player.directorLevel.Value.ToString();

            for (int i = 0; i < Database.DirectorLevel.Count; i++)
            {
                if (player.TotalDirector.Value < Database.DirectorLevel[i].level)
                {
                    view.NextRewardLevel.text = Database.DirectorLevel[i].level.ToString();
                    view.NextRewardTitle.text = Database.DirectorLevel[i].unlocks.ToUpper();
                    view.NextRewardIcon.sprite = Utility.GetIcon("Icon/Director/" + Database.DirectorLevel[i].G2U_ID);
                    updated = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Subscribes the detail, achievement and Google Play buttons on every entry and adds each
        /// subscription to the inherited disposables collection. It then opens the panel and
        /// refreshes the level texts.
        /// </summary>
        public void OnEnter(Bedivere.FSM.IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
        {
            view.detailButton.OnClickAsObservable().Subscribe(_ =>
            {
                SoundEffect.Instance.PlaySound(ButtonClick);
                OpenProfile();
            }).AddTo(disposables);

            view.achievementButton.OnClickAsObservable().Subscribe(_ =>
            {
                SoundEffect.Instance.PlaySound(ButtonClick);
                OpenAchievement();
            }).AddTo(disposables);


            view.googlePlayBtn.OnClickAsObservable().Subscribe(_ =>
            {
                SoundEffect.Instance.PlaySound(ButtonClick);
                // The one button toggles between login and logout depending on the current login
                // state. The blocker object is shown for the duration of the service call and
                // hidden again in its callback. On success, CheckLogin refreshes the button; on
                // failure, the error popup is pushed.
                if (GameAgent.Instance.isLogined() == false)
                {
                    view.blocker.SetActive(true);
                    MonoBehaviourSingleton<GameServiceManager>.Instance.LoginGameService((success) =>
                    {
                        view.blocker.SetActive(false);
                        if (success)
                        {
                            view.CheckLogin();
                        }
                        else
                        {
                            ErrorPopOut();
                        }
                    });
                }
                else
                {
                    view.blocker.SetActive(true);
                    MonoBehaviourSingleton<GameServiceManager>.Instance.LogoutGameService((success) =>
                    {
                        view.blocker.SetActive(false);
                        if (success)
                        {
                            view.CheckLogin();
                        }
                        else
                        {
                            ErrorPopOut();
                        }
                    });
                }
            }).AddTo(disposables);

            Open();


            LevelTexts();
        }

        public void OnExit(TransitionCause cause, TransitionType type)
        {
            // A zero-duration tween sets the panel's x position to 0 at once, before the base
            // CloseView and the profile view's Close run.
            view.GetComponent<RectTransform>().DOAnchorPosX(0f, 0f);
            CloseView(view);
            profile.Close();
        }

        public void ErrorPopOut()
        {
            // Pushes the shared error popup state on top of the current state as a pop-up
            // transition.
            FSM.PushState(FSM.statePopUpError, TransitionType.PopUp, null);
        }

        /// <summary>
        /// OpenNewTab first hides this panel and its back button, then the detail presenter opens
        /// its own view.
        /// </summary>
        public void OpenProfile()
        {
            OpenNewTab();
            ProfileDetailPresenter.Instance.Open();
        }

        public void OpenAchievement()
        {
            OpenNewTab();
            AchievementPresenter.Instance.Open();
        }

        /// <summary>
        /// Starts the cloud sign-in. The result arrives in onLoginGpDone and is acted on later by
        /// FixedUpdate. error is reset first so that a failure of this attempt can raise a popup
        /// even if an earlier attempt already did.
        /// </summary>
        public void loginGooglePlayServices(){

			error.Value = false;
            ParseAgent.Instance.signInGPGames("YOUR_GPG_ACCOUNT_ID", "YOUR_PROXY_PASSWORD", onLoginGpDone);
            LoadingScreen.SetActive(true);
        }

        /// <summary>
        /// Cancels the pending LoginTimeOut invoke. On GSCode.NONE it continues with a cloud
        /// sign-in under the service's account id. Any other code raises logindone, which
        /// FixedUpdate turns into an error popup unless fetchdata is set.
        /// </summary>
        void LoginProgress(GSCode _success){
            CancelInvoke("LoginTimeOut");
            Debug.Log("Login : "+_success);
            if(_success == GSCode.NONE){
                ParseAgent.Instance.signInGPGames(GameAgent.Instance.getAccountId(), "YOUR_PROXY_PASSWORD", onLoginGpDone);
            }else{
                logindone = true;
            }
        }

        /// <summary>
        /// Uses the same branching as LoginProgress for the cloud sign-in step, but it does not
        /// cancel LoginTimeOut, and auth is not read.
        /// </summary>
        public void signInCloud(GSCode _result, string auth)
        {
            if(_result == GSCode.NONE){
                ParseAgent.Instance.signInGPGames(GameAgent.Instance.getAccountId(), "YOUR_PROXY_PASSWORD", onLoginGpDone);
                }
            else{
                logindone = true;
            }
        }

        /// <summary>
        /// Polls the flags set by the sign-in callbacks. A finished attempt with fetchdata set
        /// loads the cloud save. Otherwise the error popup is shown once through GoToClearState,
        /// error is set, and delayLogin re-arms the popup after five seconds.
        /// </summary>
        void FixedUpdate(){

            if(logindone)
            {
                logindone = false;
                if(fetchdata){
                    fetchdata = false;
                    MonoBehaviourSingleton<CloudSavePersistence>.Instance.Load();
                }
				else if (error.Value == false)
				{
					FSM.Instance.GoToClearState(FSM.Instance.statePopUpError, TransitionType.PopUp, null);
					error.Value = true;
					MovementEffects.Timing.RunCoroutine(delayLogin());
                }
            }
        }
		/// <summary>
		/// Runs as a MEC coroutine: it waits five seconds of Timing time, then clears error so that
		/// a later failure can show the popup again.
		/// </summary>
		IEnumerator<float> delayLogin(){
			yield return MovementEffects.Timing.WaitForSeconds(5f);
			error.Value = false;
		}

        /// <summary>
        /// NONE and USER_ALREADY_LOGIN both count as success; for any other result fetchdata is
        /// left unchanged. logindone is raised in every case so that FixedUpdate handles the
        /// outcome.
        /// </summary>
        void onLoginGpDone(PFCode _result, ParseException.ErrorCode _parseErrorCode, string _msg){
            
            if (_result == PFCode.NONE)
            {
                fetchdata = true;
            }
            else if (_result == PFCode.USER_ALREADY_LOGIN)
            {
                fetchdata = true;
            }

            logindone = true;
        }

        /// <summary>
        /// Shows the error popup if none is showing and sets error. Unlike the FixedUpdate path, it
        /// starts no delayLogin of its own.
        /// </summary>
        void LoginTimeOut(){
            CancelInvoke("LoginTimeOut");
			if (error.Value == false)
			{
				FSM.Instance.GoToClearState(FSM.Instance.statePopUpError, TransitionType.PopUp, null);
				error.Value = true;
            }
        }

        /// <summary>
        /// Used before a sub-panel opens: the panel and its back button are hidden, and Open later
        /// shows both again.
        /// </summary>
        public void OpenNewTab()
        {
            view.gameObject.SetActive(false);
            view.previousBtn.gameObject.SetActive(false);
        }

        public void Open()
        {
            // The view is activated before OpenView and the tweens start. The profile and
            // achievement panels slide to x = -900 over 0.5 s. Only the profile tween's completion
            // hides both sub-panels, restores the back button and slides this panel to x = 0.
            view.gameObject.SetActive(true);

            OpenView(view);
            profile.GetComponent<RectTransform>().DOAnchorPosX(-900f, 0.5f).OnComplete(() =>
            {
                profile.gameObject.SetActive(false);
                achievement.gameObject.SetActive(false);
                view.previousBtn.gameObject.SetActive(true);
                view.GetComponent<RectTransform>().DOAnchorPosX(0f, 0.5f);
            });
            achievement.GetComponent<RectTransform>().DOAnchorPosX(-900f, 0.5f);


        }

        private static ProfilePanelPresenter instance;

        public static ProfilePanelPresenter Instance
        {
            get
            {
                // Unity's overloaded bool test treats a destroyed component as missing, so a stale
                // cached instance triggers a new scene search. The result is null when no
                // presenter exists.
                if (!instance)
                {
                    instance = FindObjectOfType<ProfilePanelPresenter>();
                }

                return instance;
            }
        }
    }
}
