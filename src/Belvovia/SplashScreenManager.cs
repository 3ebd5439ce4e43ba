/*
 * Runs the game's startup as one chain of asynchronous steps: the intro splash, an optional
 * debugger menu, the loading view, essentials, privacy consent, a version check, server time,
 * game-service login, authentication, cloud save download, push notifications, loading the
 * MainGame scene, manager initialization, a data-wipe notice and the hand-off into the game. Each
 * step wraps a callback-based call in an observable that emits once and then completes.
 * ConcatInitStream appends each step to initStream, so a step starts only after the one before it
 * completes. SplashSequence builds the chain and subscribes to it once, and the emission count
 * drives the loading bar and the step labels.
 */
using System;
using System.Collections.Generic;
using Belvovia.CrossPromote;
using Belvovia.Menu;
using I2.Loc;
using MovementEffects;
using Parse;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Belvovia
{
    /// <summary>
    /// Start keeps this object alive across scene loads, and the last step destroys its GameObject
    /// after handing control to the story panel or the game.
    /// </summary>
    public class SplashScreenManager : MonoBehaviourSingleton<SplashScreenManager>
    {
        /// <summary>
        /// When true, the chain gets the debugger menu step, and the cloud save step waits for the
        /// comparison menu after the download.
        /// </summary>
        public bool isDebuggerOn;
        public Essentials essentials;
        public GameObject storyPanel;
        public GameObject audioController;

        /// <summary>
        /// Time.time when the sequence began; the logs subtract it to report elapsed loading time.
        /// </summary>
        private float time;
        private AsyncOperation asyncOp;
        private bool isMainGameLoaded;
        private IDisposable loadSceneDisposable;

        /// <summary>
        /// Number of steps appended after the intro, which is also the key given to each new label
        /// in steps.
        /// </summary>
        private int streamCtr;
        /// <summary>
        /// Maps each step's 1-based append order to its label; keys come from an incrementing
        /// streamCtr, so Add never meets a duplicate.
        /// </summary>
        private Dictionary<int, string> steps = new Dictionary<int, string>();

        private IObservable<Unit> initStream;
        /// <summary>
        /// Applied to every step's output except the last two.
        /// </summary>
        private TimeSpan delayTime = TimeSpan.FromSeconds(0.5f);

        private Version buildVer;

        void Start()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            // These three objects must outlive the MainGame scene load, which happens partway
            // through the chain, before GoToGameStream uses storyPanel and this object.
            DontDestroyOnLoad(audioController);
            DontDestroyOnLoad(gameObject);
            DontDestroyOnLoad(storyPanel);
            SplashSequence();
        }

        void SplashSequence()
        {
            time = Time.time;
            // Application.version must be in a form System.Version parses, such as 1.4.2;
            // CompareVersionStream compares the server's version against this value.
            buildVer = new Version(Application.version);
            // Only the seconds component of the current time, 0 to 59, is passed.
            GlobalGameEvent.OnStartGameDesign(DateTime.Now.Second);

            // The intro is the head of the chain, so it is not counted in streamCtr and has no
            // label.
            initStream = PlayIxreriaIntroStream();
            if(isDebuggerOn)
                ConcatInitStream(ShowDebuggerStream().Delay(delayTime), SplashStep.FadeInView);
            ConcatInitStream(FadeInViewStream().Delay(delayTime), SplashStep.FadeInView);
            ConcatInitStream(LoadEssentialsStream().Delay(delayTime), SplashStep.Essentials);
            ConcatInitStream(ShowPrivacyConsentStream().Delay(delayTime), SplashStep.GDPR);
            ConcatInitStream(CompareVersionStream().Delay(delayTime), SplashStep.CompareVersion);
            ConcatInitStream(GetServerTimeStream().Delay(delayTime), SplashStep.GetServerTime);
            ConcatInitStream(LoginGameServiceStream().Delay(delayTime), SplashStep.ConnectGameService);
            ConcatInitStream(AuthenticateStream().Delay(delayTime), SplashStep.Authenticate);
            ConcatInitStream(DownloadCloudSaveStream().Delay(delayTime), SplashStep.DataWipeNotif);
            ConcatInitStream(InitPushNotifStream().Delay(delayTime), SplashStep.InitPushNotif);
            ConcatInitStream(LoadMainGameStream().Delay(delayTime), SplashStep.LoadMainGame);
            ConcatInitStream(RunInitializeManagerStream().Delay(delayTime), SplashStep.RunInitialize);
            ConcatInitStream(ShowDataWipeNotifStream().Delay(delayTime), SplashStep.DataWipeNotif);
            // The last two steps are not delayed, so the loading view hides and the game opens
            // without the extra pause.
            ConcatInitStream(EndLoadingViewStream(), SplashStep.EndLoading);
            ConcatInitStream(GoToGameStream(), SplashStep.GoToGame);

            // Counts emissions. The intro's emission makes it 1, so when ctr is n, the step that
            // just finished is the (n-1)th appended, and steps[n] names the step starting next.
            var ctr = 0;
            initStream.Subscribe(unit =>
                {
                    // Example with the debugger off: 14 steps are appended, so streamCtr is 14 and
                    // the divisor is 13; the intro's emission reports 1/13, and each later step
                    // adds another 1/13.
                    LoadingMenu.UpdateProgress(++ctr / (float)(this.streamCtr - 1));
                    // The final emission makes ctr one past the last key, so it logs no label.
                    if (steps.ContainsKey(ctr))
                    {
                        var s = steps[ctr];
                        Debug.LogFormat("<color=magenta>Step {0}, Time : {1}</color>", s, Time.time - time);
                        LoadingMenu.UpdateInfo(s);
                    }
                },
                err => Debug.LogError("Error : " + err.Message),
                () =>
                {
                    // Reached only when every step completes; an error, such as the version check
                    // demanding an update, goes to the error handler instead and skips this.
                    GlobalGameEvent.OnFinishLoading(DateTime.Now.Second);
                    Debug.LogFormat("<color=magenta>Loading Time : {0}</color>", Time.time - time);
                });
        }

        void ConcatInitStream(IObservable<Unit> input, SplashStep step)
        {
            // Uses the enum member's name as the label.
            this.ConcatInitStream(input, step.ToString());
        }
        void ConcatInitStream(IObservable<Unit> input, string step)
        {
            // Concat subscribes to input only after everything before it completes. A step that
            // never calls back therefore stalls every later step, and an error skips them all.
            initStream = initStream.Concat(input);
            this.streamCtr++;
            steps.Add(this.streamCtr, step);
        }
        IObservable<Unit> PlayIxreriaIntroStream()
        {
            // Observable.Create defers the call until Concat subscribes, so SplashMenu.Show runs
            // only when this step's turn comes; every other step below wraps its call the same
            // way.
            return Observable.Create<Unit>(stream =>
            {
                SplashMenu.Show(() =>
                {
                    stream.OnNext(Unit.Default);
                    stream.OnCompleted();
                });
                return Disposable.Empty;
            });
        }
        IObservable<Unit> ShowDebuggerStream()
        {
            return Observable.Create<Unit>(stream =>
            {
                DebuggerMenu.Show(() =>
                {
                    stream.OnNext(Unit.Default);
                    stream.OnCompleted();
                });
                return Disposable.Empty;
            });
        }
        IObservable<Unit> FadeInViewStream()
        {
            return Observable.Create<Unit>(stream =>
            {
                LoadingMenu.Show(() =>
                {
                    stream.OnNext(Unit.Default);
                    stream.OnCompleted();
                });
                return Disposable.Empty;
            });
        }
        IObservable<Unit> LoadMainGameStream()
        {
            return Observable.Create<Unit>(stream =>
            {
                // LoadSceneAsync defaults to single mode, which unloads the current scene; this is
                // why Start marked three objects DontDestroyOnLoad.
                asyncOp = SceneManager.LoadSceneAsync("MainGame");
                // Polls asyncOp.isDone every frame, and Take(1) ends the polling on the first
                // frame it is true, so the step emits exactly once.
                var s =  Observable.EveryUpdate().Where(_ => asyncOp.isDone).Take(1).AsUnitObservable().Subscribe(obj =>
                {
                    stream.OnNext(Unit.Default);
                    stream.OnCompleted();
                });
                return Disposable.Empty;
            });
        }

        IObservable<Unit> LoadEssentialsStream()
        {
            return Observable.Create<Unit>(stream =>
            {
                essentials.Initialize(() =>
                {
                    stream.OnNext(Unit.Default);
                    stream.OnCompleted();
                });
                return Disposable.Empty;
            });
        }

        IObservable<Unit> CompareVersionStream()
        {
            return Observable.Create<Unit>(stream =>
            {
                // Only Major and Minor decide the outcome: server 1.3.0 against build 1.2.9 forces
                // an update, while 1.2.5 against 1.2.0 does not. A null config or a null
                // AppVersion lets the chain continue.
                GameServiceManager.Instance.GetRemoteConfig(remoteConfig =>
                {
                    if (remoteConfig != null)
                    {
                        bool status = false;
                        var serverVer = remoteConfig.AppVersion;
                        if (serverVer != null)
                        {
                            Debug.LogFormat("Server {0} vs Build {1}", serverVer, buildVer);
                            if (serverVer.Major > buildVer.Major || (serverVer.Major == buildVer.Major && serverVer.Minor > buildVer.Minor))
                            {
                                status = true;
                                Debug.Log("Server's version is higher. Update prompted.");
                            }
                        }

						if(status)
						{
							ForceUpdateMenu.Show();
							// Raising an error instead of completing stops the chain here, so the
							// player stays on the force-update menu and no later step runs.
							stream.OnError(new MissingFieldException("Needs update from user"));
						}
						else
                        {
                            stream.OnNext(Unit.Default);
                            stream.OnCompleted();
                        }

                    }
                    else
                    {
                        stream.OnNext(Unit.Default);
                        stream.OnCompleted();
                    }
                });
                return Disposable.Empty;
            });
        }

        IObservable<Unit> GetServerTimeStream()
        {
            return Observable.Create<Unit>(stream =>
            {
                GameServiceManager.Instance.GetServerTime(dateTime =>
                {
                    // If no server time comes back, nothing is saved and the chain still
                    // continues.
                    if (dateTime.HasValue)
                    {
                        Persistence.SaveToString(dateTime.Value, "player/currentTime");
                    }
                    stream.OnNext(Unit.Default);
                    stream.OnCompleted();
                });
                return Disposable.Empty;
            });
        }

        IObservable<Unit> LoginGameServiceStream()
        {
            return Observable.Create<Unit>(stream =>
            {
                if (IsNeedToLogin)
                {
                    // The success flag is ignored, so a failed login does not stop the chain.
                    GameServiceManager.Instance.LoginGameService(success =>
                    {
                        stream.OnNext(Unit.Default);
                        stream.OnCompleted();
                    });
                }
                else
                {
                    Debug.Log("Not Eligible for Login GS.");
                    stream.OnNext(Unit.Default);
                    stream.OnCompleted();
                }

                return Disposable.Empty;
            });
        }

        IObservable<Unit> AuthenticateStream()
        {
            return Observable.Create<Unit>(stream =>
            {
                GameServiceManager.Instance.AuthenticateParse(() =>
                {
                    stream.OnNext(Unit.Default);
                    stream.OnCompleted();
                });
                return Disposable.Empty;
            });
        }

        bool IsNeedToLogin
        {
            get
            {
                // Defaults to logging in; only on Android, when a stored loginAttempt flag exists,
                // does that stored value decide.
                bool status = true;
                if (Application.platform == RuntimePlatform.Android &&
                    Persistence.Exists("player/loginAttempt"))
                {
                    status = Persistence.LoadFromString<bool>("player/loginAttempt");
                }
                return status;
            }
        }

        IObservable<Unit> RunInitializeManagerStream()
        {
            return Observable.Create<Unit>(stream =>
            {
                InitializeManager.Instance.Init(() =>
                {
                    stream.OnNext(Unit.Default);
                    stream.OnCompleted();
                });
                return Disposable.Empty;
            });
        }

        IObservable<Unit> ShowDataWipeNotifStream()
        {
            return Observable.Create<Unit>(stream =>
            {
                // Without a pending notice, the step completes at once.
                if (PlayerPersistence.Instance.IsDataWipeNotificationAvailable())
                {
                    DataWipeNotificationMenu.Show(() =>
                    {
                        stream.OnNext(Unit.Default);
                        stream.OnCompleted();
                    });
                }
                else
                {
                    stream.OnNext(Unit.Default);
                    stream.OnCompleted();
                }
                return Disposable.Empty;
            });
        }

        IObservable<Unit> EndLoadingViewStream()
        {
            return Observable.Create<Unit>(stream =>
            {
                LoadingMenu.Hide(() =>
                {
                    stream.OnNext(Unit.Default);
                    stream.OnCompleted();
                });
                return Disposable.Empty;
            });
        }

        IObservable<Unit> GoToGameStream()
        {
            return Observable.Create<Unit>(stream =>
            {
                // With no player/story entry, the story panel is shown instead of opening the game
                // directly.
                if (!Persistence.Exists("player/story"))
                {
                    storyPanel.SetActive(true);
                }
                else
                {
                    PlayerPersistence.Instance.OpenGame();
                }

                // Unity defers Destroy to the end of the frame, so the OnNext and OnCompleted
                // below still run and the subscriber's completion handler fires.
                Destroy(gameObject);
                stream.OnNext(Unit.Default);
                stream.OnCompleted();
                return Disposable.Empty;
            });
        }

        IObservable<Unit> ShowPrivacyConsentStream()
        {
            return Observable.Create<Unit>(stream =>
            {
                CrossPromoteManager.Instance.ShowPrivacyConsent(() =>
                {
                    stream.OnNext(Unit.Default);
                    stream.OnCompleted();
                });
                return Disposable.Empty;
            });
        }

        IObservable<Unit> InitPushNotifStream()
        {
            return Observable.Create<Unit>(stream =>
            {
                // Init is called synchronously, so this step completes at once.
                PushNotifManager.Instance.Init();
                stream.OnNext(Unit.Default);
                stream.OnCompleted();
                return Disposable.Empty;
            });
        }

        IObservable<Unit> DownloadCloudSaveStream()
        {
            return Observable.Create<Unit>(stream =>
            {
                Persistence.DownloadCloudSave(() =>
                {
                    // In debug mode, the step waits for the comparison menu's callback before
                    // completing.
                    if (isDebuggerOn)
                    {
                        DebugCloudSaveComparisonMenu.Show(() =>
                        {
                            stream.OnNext(Unit.Default);
                            stream.OnCompleted();
                        });
                    }
                    else
                    {
                        stream.OnNext(Unit.Default);
                        stream.OnCompleted();
                    }
                });
                return Disposable.Empty;
            });
        }

        IObservable<Unit> TemplateStream()
        {
            return Observable.Create<Unit>(stream =>
            {
                return Disposable.Empty;
            });
        }
    }
}
