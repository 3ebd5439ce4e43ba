/*
 * Wraps GameAgent game-service calls in UniRx observables so callers can chain initialization,
 * login, auth data and achievement display. Each method returns a cold observable built with
 * Observable.Create, so the work runs on subscribe and again for every subscription. Callbacks
 * report a GSCode: OK becomes one value then completion, and any other code becomes an error
 * carrying the code's text. In the editor, login and auth skip the service and emit
 * GlobalConfigurationData.EditorParseID.
 */
using UniRx;
using System;
using UnityEngine;

namespace Ixreria
{
    public class PlayGameServiceStream
    {
        public PlayGameServiceStream(){
        }

        /// <summary>
        /// Static, so the check in InitializeStream holds across every subscription and every
        /// returned observable.
        /// </summary>
        static bool initialized;

        public static IObservable<Unit> InitializeStream(){
            return Observable
                .Create<Unit>(stream => {
                    // Client setup runs once; later subscribers still get a value and completion
                    // without repeating it.
                    if (!initialized){
                        Debug.Log("Initializing Game Service...");
                        GameAgent.createInstanceIfNeed();
                        GameAgent.Instance.setupClient();

                        initialized = true;
                    }
                    else {
                        Debug.Log("Already initialized");
                    }
                    stream.OnNext(Unit.Default);
                    stream.OnCompleted();
                    // Nothing to cancel here, since the value and completion are sent before
                    // returning.
                    return Disposable.Empty;
                });
        }

        public static IObservable<string> LoginStream(bool forceLogin = false){
            return Observable
                .Create<string>(stream => {
                    Debug.Log("Login Game Service..");
                    if (Application.isEditor) {
                        stream.OnNext(Belvovia.GlobalConfigurationData.EditorParseID);
                        stream.OnCompleted();
                    }
                    else {
                        // The outcome is decided in the callback; on OK it emits the service's
                        // account ID, and forceLogin is passed through unchanged.
                        GameAgent.Instance.connect((code) => {
                            Debug.Log("Login: "+ code.ToString());
                            if (code == GSCode.OK){
                                stream.OnNext(GameAgent.Instance.getAccountId());
                                stream.OnCompleted();
                            }
                            else {
                                stream.OnError(new Exception(code.ToString()));
                            }
                        }, forceLogin);
                    }
                    // Disposing the subscription does not cancel the pending connect request.
                    return Disposable.Empty;
                });
        }

        public static IObservable<Unit> LogoutStream(){
            return Observable
                .Create<Unit>(subject => {
                    Debug.Log("Logout...");
                    GameAgent.Instance.logout((code) => {
                        Debug.Log("Logout: "+ code.ToString());
                        if (code == GSCode.OK){
                            subject.OnNext(Unit.Default);
                            subject.OnCompleted();
                        }else{
                            subject.OnError(new Exception(code.ToString()));
                        }
                    });
                    return Disposable.Empty;
                });
        }

        public static IObservable<GameServicePlayerModel> GetAuthDataStream(){
            return Observable
                .Create<GameServicePlayerModel>(stream => {
                    Debug.Log("Get Auth...");
                    if (Application.isEditor) {
                        stream.OnNext(new GameServicePlayerModel(Belvovia.GlobalConfigurationData.EditorParseID));
                        stream.OnCompleted();
                    }
                    else {
                        GameAgent.Instance.getAuthData((code, data) => {
                            // The JSON is parsed before the code is checked, so the model is
                            // logged even on failure but only emitted on OK.
                            GameServicePlayerModel model = JsonUtility.FromJson<GameServicePlayerModel>(data);
                            Debug.LogFormat("Get Auth Data: {0} \nDATA: {1}\nMODEL: {2}", code, data, model);
                            if (code == GSCode.OK) {
                                stream.OnNext(model);
                                stream.OnCompleted();
                            }
                            else {
                                stream.OnError(new Exception(code.ToString()));
                            }
                        });
                    }
                    return Disposable.Empty;
                });
        }

        public static IObservable<Unit> ShowAchievementStream(){
            return Observable
                .Create<Unit>(stream => {
                    // Emits and completes right after requesting the UI, without waiting for any
                    // callback.
                    GameAgent.Instance.showAchievementUI();

                    stream.OnNext(Unit.Default);
                    stream.OnCompleted();
                    return Disposable.Empty;
                });
        }
    }
}
