/*
 * Stores game data on disk through ES2 and keeps a cloud copy in step. Each value is written under
 * a folder named "Ver_" plus the current AppVersion and mirrored in userData under its unversioned
 * key, and Start walks that folder to load existing files into the same dictionary. Listed game
 * events upload userData as JSON under "SaveData" only after a download has succeeded.
 * CompareSaveData and ResolveSaveData use six player totals to decide whether downloaded data
 * overwrites the device's.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Newtonsoft.Json;

namespace Belvovia
{
	public class PersistenceManager : MonoBehaviourSingleton<PersistenceManager>
	{
		private const string VER_APPEND = "Ver_";
		
		/// <summary>
		/// This is set true only by a successful download. While it is false, the event-driven
		/// uploads below are skipped.
		/// </summary>
		public bool isCloudDataDownloaded = false;
		/// <summary>
		/// Keys are identifiers without the version folder, such as "player/revenue".
		/// </summary>
		public Dictionary<string,object> userData = new Dictionary<string, object>();
		public string downloadedDataJson;
		private Dictionary<string, object> downloadedData;
		private List<string> listKeys;
		/// <summary>
		/// Each subscription has a matching removal in OnDisable, so re-enabling the manager never
		/// adds a handler twice.
		/// </summary>
		void OnEnable()
		{
			GlobalGameEvent.onSendCloudBuyStoreE += OnSendCloudData;
			GlobalGameEvent.onSendCloudUnlockBoosterE += OnSendCloudData;
			GlobalGameEvent.onSendCloudExchangeTrophyE += OnSendCloudData;
			GlobalGameEvent.onSendCloudProminenceE += OnSendCloudData;
			GlobalGameEvent.onSendCloudLevelUpE += OnSendCloudData;
			GlobalGameEvent.onSendCloudMakeMovieE += OnSendCloudData;
			GlobalGameEvent.onSendCloudNextSeasonTvShowE += OnSendCloudData;
		}

		void OnDisable()
		{
			GlobalGameEvent.onSendCloudBuyStoreE -= OnSendCloudData;
			GlobalGameEvent.onSendCloudUnlockBoosterE -= OnSendCloudData;
			GlobalGameEvent.onSendCloudExchangeTrophyE -= OnSendCloudData;
			GlobalGameEvent.onSendCloudProminenceE -= OnSendCloudData;
			GlobalGameEvent.onSendCloudLevelUpE -= OnSendCloudData;
			GlobalGameEvent.onSendCloudMakeMovieE -= OnSendCloudData;
			GlobalGameEvent.onSendCloudNextSeasonTvShowE -= OnSendCloudData;
		}

		void OnSendCloudData()
		{
			if (isCloudDataDownloaded) 
			{
				Debug.Log ("<color=blue>UPLOAD SAVE DATA </color>");
				UploadUserData(null);
			}
		}

		void Awake()
	    {
	        DontDestroyOnLoad(this);
	    }

		void Start()
		{
			// Replacing the dictionary here drops anything cached before Start.
			userData = new Dictionary<string, object>();
			listKeys = new List<string>();
			GetStringData ();
		}

		void GetStringData()
		{
			string path = string.Format("{0}/{1}{2}/", Application.persistentDataPath, VER_APPEND, AppVersion.VER.ToString());
			GetFolderAndFiles (path, string.Empty);
		}

		/// <summary>
		/// Keys are built relative to the version folder, so a file "revenue" inside "player/"
		/// becomes "player/revenue", matching what Save caches. LoadObject's caching is what fills
		/// userData, and keys already present are not reloaded.
		/// </summary>
		void GetFolderAndFiles(string persistencepath, string path)
		{
			string currentFolder = path;
			string[] tempFile = ES2.GetFiles(persistencepath + currentFolder);
			for(int i = 0, count = tempFile.Length; i <count; i++)
			{
				string tempkey = currentFolder + tempFile[i];
				if(!userData.ContainsKey(tempkey))
				{
					object loadObject = LoadObject(tempkey);
				}
			}
			
			string[] folder = ES2.GetFolders(persistencepath + currentFolder);
			for(int i = 0,count = folder.Length; i < count;i++)
			{
				string nextFolder = currentFolder + folder[i] + "/";
				GetFolderAndFiles(persistencepath,nextFolder);
			}
		}

		string AppendVersion(string identifier)
		{
			// Path.Combine joins with the platform separator, putting the identifier inside the
			// version folder.
			return Path.Combine(VER_APPEND + AppVersion.VER.ToString(),identifier);
		}
		
		public void SavePlayerData<T>(T param,string identifier)
		{
			Save<T>(param, identifier, VER_APPEND + AppVersion.VER.ToString());
		}
		
		/// <summary>
		/// An empty version writes the identifier as it is. The cache key never includes the
		/// version, so uploads see the same key whichever folder was used.
		/// </summary>
		public void Save<T>(T param,string identifier, string version)
		{
			string fileName = identifier;
			if (!string.IsNullOrEmpty(version))
			{
				fileName = Path.Combine(version,identifier);
			}

			ES2.Save(param,fileName);
			AddUserData(param,identifier);
		}

		void AddUserData<T>(T param,string identifier)
		{
			if(userData.ContainsKey(identifier))
			{
				userData[identifier] = param;
			}
			else
			{
				userData.Add(identifier,param);
			}
		}

		public T Load<T>(string identifier)
		{
			string fileName = AppendVersion (identifier);
			T temp = ES2.Load<T>(fileName);
			AddUserData(temp,identifier);
			return temp;
		}

		public object LoadObject(string identifier)
		{
			string fileName = AppendVersion(identifier);
			object temp = ES2.LoadObject(fileName);
			AddUserData(temp,identifier);
			return temp;
		}
		
		/// <summary>
		/// Removing the cache entry keeps the deleted key out of the next upload.
		/// </summary>
		public void Delete (string identifier)
		{
			string fileName = AppendVersion (identifier);
			ES2.Delete (fileName);
			userData.Remove (identifier);
		}

		/// <summary>
		/// This checks the disk only and neither reads nor changes the cache.
		/// </summary>
		public bool Exists(string identifier)
		{
			string fileName = AppendVersion(identifier);
			return ES2.Exists(fileName);
		}

		public void UploadUserData(Action callback = null)
	    {
	        // Set to latest version during upload
	        AddUserData(AppVersion.VER, VER_APPEND);
			string json = JsonConvert.SerializeObject (userData);
			Debug.LogFormat ("<color=cyan>Uploading userData, data :</color>\n{0}", json);

			// The callback runs whether or not the upload succeeded.
			MonoBehaviourSingleton<GameServiceManager>.Instance.UploadUserData(json, "SaveData", isSuccess =>
			{
				Debug.LogFormat("<color=cyan>Uploading userData, complete. success : {0}</color>", isSuccess);
				callback?.Invoke();
			});
		}

		public void DownloadUserData(Action callback = null)
		{
			MonoBehaviourSingleton<GameServiceManager>.Instance.DownloadUserData("SaveData", (userDataJson, error) => {
				if (error == null)
				{
					Debug.LogFormat("<color=cyan>Download userData success, data : </color>\n{0}", userDataJson);

					downloadedDataJson = userDataJson;
					// A reply with no error but an empty body still marks the download done and
					// leaves downloadedData as it was.
					if (!String.IsNullOrEmpty(downloadedDataJson))
					{
						downloadedData = JsonConvert.DeserializeObject<Dictionary<string, object>>(downloadedDataJson);
					}

					isCloudDataDownloaded = true;
				}
				else
				{
					Debug.LogErrorFormat("Download data fail : {0}", error.Message);

					isCloudDataDownloaded = false;
				}
				callback?.Invoke();
			});
		}

		public void PrintDownloadedData()
		{
			Debug.Log("DownloadedDataJson : \n" + downloadedDataJson);

			var sb = new StringBuilder("DownloadedDataDict : \n");
			// downloadedData is set only by a download that returned non-empty JSON, so this needs
			// one first.
			foreach (var kvp in downloadedData)
			{
				sb.Append(string.Format("<color=magenta>{0}\t</color> | {1}\n", kvp.Key, kvp.Value));
			}
			Debug.Log(sb.ToString());
		}

		public int CompareSaveData()
		{
			// When nothing was downloaded, -1 is returned and the device wins. Otherwise the
			// resolver's result is used, and only a positive value means the server wins.
			int result = -1;
			if (string.IsNullOrEmpty(downloadedDataJson))
			{
				Debug.Log("Downloaded data json is empty. Device should win.");
			}
			else
			{
				var keys = new List<string>
				{
					"player/revenue",
					"player/totalexp",
					"player/totalgem",
					"player/totalgolden",
					"player/trophycount",
					"player/playTime"
				};
				
				var modelList = new List<ConflictComparerModel>();

				for (int i = 0; i < keys.Count; ++i)
				{
					var key = keys[i];
					// A key missing on either side counts as 0. Reading the device value through
					// Load also caches it in userData.
					var serverValue = downloadedData.ContainsKey(key) ? Utility.ObjectConversion<double>(downloadedData[key]) : 0;
					var deviceValue = this.Exists(key) ? Utility.ObjectConversion<double>(Load<string>(key)) : 0;

					Debug.LogFormat("key {0}, server {1}, device {2}", key, serverValue, deviceValue);

					var model = new ConflictComparerModel(serverValue, deviceValue, key);
					modelList.Add(model);
				}

				result = ConflictResolver.Resolve(modelList);
			}

			Debug.Log("Conflict result : " + result);
			if (result > 0)
			{
				Debug.Log("Server WIN");
			}
			else
			{
				Debug.Log("Device WIN");
			}

			return result;
		}

		public void ResolveSaveData()
		{
			var isServerWin = CompareSaveData() > 0;
			if (isServerWin)
			{
				PersistDownloadedData();
			}
		}

		public void PersistDownloadedData()
		{
			if (string.IsNullOrEmpty(downloadedDataJson))
			{
				Debug.LogWarning("Downloaded data is null / empty.");
				return;
			}
			
			// The downloaded data must contain the "Ver_" entry that UploadUserData writes, and
			// its value picks the folder. Each downloaded entry, the version entry included, is
			// saved there and cached.
			var version = VER_APPEND + downloadedData[VER_APPEND].ToString();
			Debug.Log("WARNING : WRITING DOWNLOADED DATA TO DEVICE. ver : " + version);

			foreach (var kvp in downloadedData)
			{
				Save(kvp.Value, kvp.Key, version);
			}
		}
	}
}
