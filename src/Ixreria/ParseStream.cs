/*
 * Wraps ParseAgent's callback-based calls as UniRx observables that each emit one value and
 * complete, or fail with an Exception built from the callback's error data. InitializeStream must
 * come first in a chain, because it creates the ParseAgent instance that every other stream reads
 * through ParseAgent.Instance. Two static flags are shared across all callers: one for
 * initialization and one for whether the config is already synced. Each Observable.Create body
 * runs on every subscription, so each subscriber triggers its own request.
 */
using System.Collections.Generic;
using UnityEngine;

using System;

using UniRx;
using Ixreria;
using Ixreria.Localization;

using Parse;
using Newtonsoft.Json;

namespace Ixreria {
	public class ParseStream {
		/// <summary>
		/// Set on the first subscription to InitializeStream, so later subscriptions skip instance
		/// creation and the log line.
		/// </summary>
		private static bool initialized = false;
		private static bool isConfigSynced = false;
		/// <summary>
		/// Emits a single Unit synchronously and completes, so a SelectMany after it runs its next
		/// step exactly once per subscription.
		/// </summary>
		public static IObservable<Unit> InitializeStream() {
			return Observable.Create<Unit> (
				stream => {
					if(!initialized){
						ParseAgent.createInstanceIfNeed();
						initialized = true;
						Debug.Log("Initialize Parse , is current user available : "+ParseAgent.Instance.IsCurrentUserAvailable);
					}
					stream.OnNext(Unit.Default);
					stream.OnCompleted();
					return Disposable.Empty;
				}

		);
		}

		public static IObservable<DateTime> GetServerTimeStream(){
			return Observable.Create<DateTime>(
				subject => {
					// An empty argument dictionary is sent, and the server's reply arrives as a
					// string in _content.
					ParseAgent.Instance.callCloudFunction<string>("getServerTime", new Dictionary<string, object>(), (_code, _parseErrCode, _error, _content) => {
						if(_code == PFCode.SUCCESS) {
							// Convert.ToDateTime parses using the current culture; a string it
							// cannot parse throws FormatException here instead of reaching
							// subject.OnError.
							subject.OnNext(Convert.ToDateTime(_content));
							subject.OnCompleted();
						} else {
							subject.OnError(new Exception(_error));
						}
					});
					// The returned disposable does nothing, so unsubscribing or timing out does
					// not cancel the pending cloud call.
					return Disposable.Empty;
				}
			);
		}

		/*************************/
		/***** Game Service ******/
		/*************************/
		public static IObservable<string> SignUpStream(GameServicePlayerModel model){
			return Observable.Create<string>(
				subject => {

					// The sign-up reply content is passed on unchanged as the stream's string
					// value.
					ParseAgent.Instance.signUpGPGames(model.id, model.gpAccessToken, (_code, _parseErrCode, _content) => {
						if(_code == PFCode.SUCCESS) {
							subject.OnNext(_content);
							subject.OnCompleted();
						} else {
							subject.OnError(new Exception(_parseErrCode.ToString()));
						}
					});
					return Disposable.Empty;
				}
			);
		}

		public static IObservable<string> SignInStream(GameServicePlayerModel model){
			return Observable.Create<string>(
				subject => {

					// Make sure that current user is not available before sign in
					if(ParseAgent.Instance.IsCurrentUserAvailable){
						Debug.LogFormat("Sign In : Current User is already available!");
						// With an existing session no network call is made: the current user's
						// ObjectId is emitted instead.
						subject.OnNext(ParseUser.CurrentUser.ObjectId);
						subject.OnCompleted();
					}else{
						ParseAgent.Instance.signInGPGames(model.id, model.gpAccessToken, (_code, _parseErrCode, _content) => {
							Debug.LogFormat("Parse SignIn Code {0} | errCode {1} | content {2}", _code, _parseErrCode, _content);
							if(_code == PFCode.SUCCESS) {
								subject.OnNext(_content);
								subject.OnCompleted();
							} else {
								subject.OnError(new Exception(_parseErrCode.ToString()));
							}
						});

					}

					return Disposable.Empty;
				}
			);
		}

		public static IObservable<Unit> LogoutStream(){
			return Observable.Create<Unit>(
				subject => {
					ParseAgent.Instance.logoutCurrentUser((_code, _parseErrCode, _content) => {
						if(_code == PFCode.SUCCESS) {
							subject.OnNext(Unit.Default);
							subject.OnCompleted();
						} else {
							subject.OnError(new Exception(_parseErrCode.ToString()));
						}
					});
					return Disposable.Empty;
				}
			);
		}

		public static IObservable<string> LinkStream(GameServicePlayerModel model){
			return Observable.Create<string>(
				subject => {
					// In the Editor linking is skipped and a fixed placeholder string is emitted
					// as if it had succeeded.
					if(Application.isEditor){
						var id = "[Editor]link user";
						subject.OnNext(id);
						subject.OnCompleted();
					}else{

						ParseAgent.Instance.linkUserGPGames(model.id, model.gpAccessToken, (_code, _parseErrCode, _content) => {
							if(_code == PFCode.SUCCESS) {
								subject.OnNext(_content);
								subject.OnCompleted();
							} else {
								subject.OnError(new Exception(_parseErrCode.ToString()));
							}
						});

					}
					return Disposable.Empty;
				}
			);
		}

		public static IObservable<Unit> Unlink(){
			return Observable.Create<Unit>(
				subject => {
					// Emits Unit on success and otherwise fails with only the parse error code as
					// the message.
					ParseAgent.Instance.unlinkUserGPGames((_code, _parseErrCode, _content) => {
						if(_code == PFCode.SUCCESS) {
							subject.OnNext(Unit.Default);
							subject.OnCompleted();
						} else {
							subject.OnError(new Exception(_parseErrCode.ToString()));
						}
					});

					return Disposable.Empty;
				}
			);
		}


		public static IObservable<Unit> DownloadUserDataStream(){
			return Observable.Create<Unit>(
				subject => {
					// sync from server
					ParseAgent.Instance.syncCurrentUser((_code, _parseErrCode, _content) => {
						if(_code == PFCode.SUCCESS) {
							subject.OnNext(Unit.Default);
							subject.OnCompleted();
						} else {
							subject.OnError(new Exception(_parseErrCode.ToString()));
						}
					});

					return Disposable.Empty;
				}
			);
		}

		public static IObservable<Unit> UploadUserDataStream(){
			return Observable.Create<Unit>(
				subject => {
					// store to online
					ParseAgent.Instance.saveUserData((_code, _parseErrCode, _content) => {
						if(_code == PFCode.SUCCESS) {
							subject.OnNext(Unit.Default);
							subject.OnCompleted();
						} else {
							subject.OnError(new Exception(_parseErrCode.ToString()));
						}
					});

					return Disposable.Empty;
				}
			);
		}

		public static IObservable<ParseConfig> SyncConfigFileStream(){
			return Observable.Create<ParseConfig>(
				subject => {
					// When the flag is set, the already-held config is emitted without contacting
					// the server.
					if(isConfigSynced){
						subject.OnNext(ParseAgent.Instance.currentParseConfig);
						subject.OnCompleted();
					}else{
						ParseAgent.Instance.syncConfigFile((_code, _parseErrCode, _content) => {
							if(_code == PFCode.SUCCESS) {
								subject.OnNext(ParseAgent.Instance.currentParseConfig);
								subject.OnCompleted();
							} else {
								// Unlike the other streams, this message joins the result code,
								// the parse error code and the content, separated by " - ".
								subject.OnError(new Exception( string.Format("{0} - {1} - {2}", _code, _parseErrCode, _content)));
							}
						});
					}

					return Disposable.Empty;
				}
			);
		}


	}
}
