/*
 * Static front for save data. Every method forwards to the PersistenceManager singleton, which
 * stores values under the current version folder and caches them in its userData. The string and
 * JSON variants convert on the way in and out, so a value saved with SaveToJson must be read back
 * with LoadFromJson.
 */
using System;
using UnityEngine;

namespace Belvovia
{
	public class Persistence : MonoBehaviourSingleton<Persistence>
	{

		static PersistenceManager mgr
		{
			get
			{
				return MonoBehaviourSingleton<PersistenceManager>.Instance;
			}
		}

		public static void Save<T>(T param,string identifier)
		{
			mgr.SavePlayerData (param,identifier);
		}

		/// <summary>
		/// param must be non-null, because ToString is called on it.
		/// </summary>
		public static void SaveToString<T>(T param,string identifier)
		{
			mgr.SavePlayerData (param.ToString(),identifier);
		}

		public static void SaveToJson<T>(T param,string identifier)
		{
			mgr.SavePlayerData(JsonUtility.ToJson(param),identifier);
		}

		public static T Load<T>(string identifier)
		{
			return mgr.Load<T>(identifier);
		}

		public static T LoadFromJson<T>(string identifier)
		{
			return JsonUtility.FromJson<T>(Persistence.LoadFromString<string>(identifier));
		}

		public static T LoadFromString<T>(string identifier)
		{
			return Utility.ObjectConversion<T>(mgr.LoadObject(identifier));
		}

		public static object LoadObject(string identifier)
		{
			return mgr.LoadObject(identifier);
		}
		
		public static void Delete(string identifier)
		{
			mgr.Delete (identifier);
		}

		public static bool Exists(string identifier)
		{
			return mgr.Exists(identifier);
		}

		public static void DownloadCloudSave(Action callback)
		{
			mgr.DownloadUserData (callback);
		}
	}
}
