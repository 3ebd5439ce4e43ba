using UnityEngine;

using System;
using UniRx;
using Ixreria;
using Ixreria.Localization;
using Ixreria.Effect;

using Newtonsoft.Json;
using Parse;
using UnityEngine.Purchasing;

namespace Belvovia {
	public class GameServiceManager : MonoBehaviourSingleton<GameServiceManager> {
		// ==================
		public const string loginKey = "player/loginAttempt";
		// ==================
		public RemoteConfigModel remoteConfig;
		public Ixreria.GameServicePlayerModel playerModel;
		private string RemoteConfigKey {
			get {
				string configKeyName = "RemoteConfig";
				#if UNITY_ANDROID
				configKeyName += "Android";
				#elif UNITY_IOS
				configKeyName += "IOS";
				#endif
				return configKeyName;
			}
		}

		private TimeSpan timeoutMed = TimeSpan.FromSeconds(20);
		private TimeSpan timeoutLong = TimeSpan.FromSeconds(60);

		public void GetRemoteConfig(Action<RemoteConfigModel> callback){
			var syncConfig = ParseStream.InitializeStream().SelectMany( //
				(init) => {
					return ParseStream.SyncConfigFileStream();
				},
				(init, syncConfig) => {
				return syncConfig;
				}
			);

			syncConfig.Delay(TimeSpan.FromSeconds(.5f)).Timeout(timeoutMed).Subscribe(
				(obj) => {
					var configData = obj.Get<string>(RemoteConfigKey);
					remoteConfig = JsonUtility.FromJson<RemoteConfigModel>(configData);

					Debug.Log("Get Remote Config Success: "+configData);
					if(callback != null){
						callback(remoteConfig);
					}
				},
				(obj) => {
					Debug.LogError("Get Remote Config Failed " + obj.Message);
					if(callback != null){
						callback(null);
					}
				}
			);
		}


		public void GetServerTime(Action<DateTime?> callback){
			var serverTime = ParseStream.InitializeStream().SelectMany( //
				(init) => {
					return ParseStream.GetServerTimeStream();
				},
				(init, serverTime) => {
					return serverTime;
				}
			);

			serverTime.Delay(TimeSpan.FromSeconds(.5f)).Timeout(timeoutMed).Subscribe(
				(time) => {
					Debug.Log("Get Time Success " + time);
					if(callback != null){
						callback(time);
					}
				},
				(obj) => {
					Debug.LogError("Get Time Failed " + obj.Message);
					if(callback != null){
						callback(null);
					}
				}
			);
		}

		public void LoginGameService(Action<bool> callback){
			var loginStream = ParseStream.InitializeStream().SelectMany(
				(initParse) => {
					return PlayGameServiceStream.InitializeStream();
				}, 
				(initParse, initGs) => {
					return new {
						A=initParse,
						B=initGs
					};
				}
			).SelectMany(
				a => {
					return PlayGameServiceStream.LoginStream(true).Timeout(timeoutLong);
				}, 
				(a, login) => {
					return new {
						A=a,
						B=login
					};
				}
			).SelectMany(
				a => {
					return PlayGameServiceStream.GetAuthDataStream();
				}, 
				(a, authData) => {
				return authData;
				}
			);

			loginStream.Delay(TimeSpan.FromSeconds(.5f)).Timeout(timeoutLong).Subscribe(
				(model) => {
					Debug.Log("Connect Game Service Success " + model.ToString());

					// flag login attempt
					FlagLoginAttempt(true);

					playerModel = model;
					if(callback != null){
						callback(true);
					}
				},
				(obj) => {
					Debug.LogError("Connect Game Service Failed " + obj.Message);

					// flag login attempt
					FlagLoginAttempt(false);

					if(callback != null){
						callback(false);
					}
				}
			);
		}

		public void LogoutGameService(Action<bool> callback){
			var logout = PlayGameServiceStream.InitializeStream().SelectMany(
				(init) => {
					return PlayGameServiceStream.LogoutStream();
				}, 
				(init, login) => {
				return login;
				}
			);

			logout.Subscribe(
				(obj) => {
					Debug.Log("Logout success");

					// flag login attempt
					FlagLoginAttempt(false);

					if(callback != null){
						callback(true);
					}
				},
				(obj) => {
					Debug.LogError("Logout Error : " + obj.Message);
					if(callback != null){
						callback(false);
					}
				}
			);

		}

		private void FlagLoginAttempt(bool attempt){
			Persistence.SaveToString(attempt, loginKey);
		}

		public void AuthenticateParse(Action callback){
			var start = ParseStream.InitializeStream();

			if(Application.isEditor){
				playerModel.id = GlobalConfigurationData.EditorParseID;
			}

			if(String.IsNullOrEmpty(playerModel.id)){
				Debug.Log("Warning : player model id is empty.");
			}

			Debug.Log("Preparing auth with parse, TYPE: "+AccountType);
			if(!ParseAgent.Instance.IsCurrentUserAvailable){
				Debug.Log("user hasn't logged in. Signing in with game service credentials...");
				start = start.Concat(ParseStream.SignInStream(playerModel).AsUnitObservable());
			}else{
				
				// try to relink account here in case id change when play on different device
				// existing account is superiored than newly logged account
				if(!ParseAgent.Instance.isUserLinked(AccountType)){
					Debug.Log("user logged in but not linked. linking...");
					start = start.Concat(ParseStream.LinkStream(playerModel).AsUnitObservable());

				}else{
					// user has linked -- continue
					Debug.Log("Parse is already connected.");
				}
			}

			Debug.Log("Authenticating with parse... ");

			start.Delay(TimeSpan.FromSeconds(.5f)).Timeout(timeoutMed).Subscribe(
				(unit) => {
				}, (error) => {
					Debug.LogError(error.Message);

					if(callback != null){
						callback();
					}

				}, () => {
					
					Debug.LogFormat("Authenticate success, linked ID : {0}, objectID : {1}", ParseAgent.Instance.getLinkedID(AccountType), ParseUser.CurrentUser.ObjectId);

					if(callback != null){
						callback();
					}

				}
			);
		}


		public void UploadUserData(string param, string key, Action<bool> callback){
			if(ParseAgent.Instance.IsCurrentUserAvailable){

				#pragma warning disable
				ParseAgent.Instance.setUserData(key, param);
				#pragma warning restore

				var upload = ParseStream.InitializeStream().SelectMany(
					(init) => {
						return ParseStream.UploadUserDataStream();
					}, 
					(init, upload) => {
						return upload;
					}
				);

				upload.Delay(TimeSpan.FromSeconds(.5f)).Timeout(timeoutMed).Subscribe(
					(unit) => {
						if(callback != null){
							callback(true);
						}
					}, 
					(error) => {
						if(callback != null){
							callback(false);
						}
					}
				);
			}else{
				Debug.Log("Parse user is not available.");
				if(callback != null){
					callback(false);
				}
			}
		}

		public void DownloadUserData(string key, Action<string, Exception> callback){
			if(ParseAgent.Instance.IsCurrentUserAvailable){

				var download = ParseStream.InitializeStream().SelectMany(
					(init) => {
						return ParseStream.DownloadUserDataStream();
					}, 
					(init, download) => {
						return download;
					}
				);

				download.Delay(TimeSpan.FromSeconds(.5f)).Timeout(timeoutMed).Subscribe(
					(unit) => {
						var content = (string)ParseAgent.Instance.getUserData("SaveData");
						if(callback != null){
							callback(content, null);
						}
					}, 
					(error) => {
						if(callback != null){
							callback(string.Empty, error);
						}
					}
				);
			}else{
				Debug.Log("Parse user is not available.");
				if(callback != null){
					callback(string.Empty, new Exception("Parse user n/a"));
				}
			}
		}

		// --parse api
		private ParseAccountType AccountType{
			get{
				var accountType = ParseAccountType.GOOGLE_PLAY_GAMES;
				#if UNITY_ANDROID
				accountType = ParseAccountType.GOOGLE_PLAY_GAMES;
				#elif UNITY_IOS
				accountType = ParseAccountType.GAME_CENTER;
				#endif 
				return accountType;
			}
		}

	}
}
