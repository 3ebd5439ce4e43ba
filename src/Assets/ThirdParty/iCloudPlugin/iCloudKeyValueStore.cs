using UnityEngine;

using System;
using System.Runtime.InteropServices;

public class iCloudAgent : MonoBehaviour {

#region ICloudKeyValueStore

	protected static iCloudAgent mInstance;
	
	public static iCloudAgent Instance {
		get { 
			if (mInstance == null) {
				GameObject	go = new GameObject("iCloudAgent");
				mInstance = go.AddComponent<iCloudAgent>();
			}
			return mInstance; 
		}
	}

	//this callback is called when the data is changed externally
	public delegate void CloudDataExternalChangesCallbackFunction(iCloudExternalChange change);

	private CloudDataExternalChangesCallbackFunction externalChanges;
	public CloudDataExternalChangesCallbackFunction ExternalChanges {
		get { return externalChanges; }
		set { externalChanges = value; }
	}
	
	public static void SetInt(string key, int value)
	{
	}

	public static int GetInt(string key, int defaultValue)
	{
		return defaultValue;
	}
	
	public static int GetInt(string key)
	{
		return GetInt(key, 0);
	}


	public static void SetFloat(string key, float value)
	{
	}
	
	public static float GetFloat(string key, float defaultValue)
	{
		return defaultValue;
	}
	
	public static float GetFloat(string key)
	{
		return GetFloat(key, 0.0f);
	}


	public static void SetString(string key, string value)
	{
	}

	public static string GetString(string key, string defaultValue)
	{
		return defaultValue;
	}
	
	public static string GetString(string key)
	{
		return GetString(key, string.Empty);
	}


	public static bool HasKey(string key)
	{
		return false;
	}

	public static void DeleteKey(string key)
	{
	}

	public static void DeleteAll ()
	{
	}

	public static void Save()
	{
	}

	public static bool AcceptJailbrokenDevices = true;

	//callback from objc
	private void KeyValueStoreDidChangeExternally(string keyValues)
	{
		if (ExternalChanges == null)
			return;

		string[]	fields = keyValues.Split(".".ToCharArray());

		int	changeReason = int.Parse(fields[0]);
		int	changedKeyCount = int.Parse(fields[1]);
		int[]	keySizes = new int[changedKeyCount];
		int[]	newValueTypes = new int[changedKeyCount];
		int[]	newValueSizes = new int[changedKeyCount];

		//calculate header size
		int	headerSize = fields[0].Length + fields[1].Length + 2;

		for (int i = 0; i < changedKeyCount; ++i)
		{
			keySizes[i] = int.Parse(fields[i * 3 + 2 + 0]);
			newValueTypes[i] = int.Parse(fields[i * 3 + 2 + 1]);
			newValueSizes[i] = int.Parse(fields[i * 3 + 2 + 2]);

			//3 = 3 separators
			headerSize += fields[i * 3 + 2 + 0].Length + fields[i * 3 + 2 + 1].Length + fields[i * 3 + 2 + 2].Length + 3;
		}
		
		//extract portions of the string associated with the portion of the header
		iCloudKeyValueChange[] changedKeys = new iCloudKeyValueChange[changedKeyCount];
		for (int i = 0; i < changedKeyCount; ++i)
		{
			changedKeys[i] = new iCloudKeyValueChange();

			changedKeys[i].Key = keyValues.Substring(headerSize, keySizes[i]);
			headerSize += keySizes[i];

			changedKeys[i].NewValueType = (iCloudValueType)newValueTypes[i];

			switch (changedKeys[i].NewValueType)
			{
				case iCloudValueType.iCloudDataInt:
					changedKeys[i].NewValue = int.Parse(keyValues.Substring(headerSize, newValueSizes[i]));
					break;
				case iCloudValueType.iCloudDataFloat:
					changedKeys[i].NewValue = float.Parse(keyValues.Substring(headerSize, newValueSizes[i]));
					break;
				case iCloudValueType.iCloudDataString:
					changedKeys[i].NewValue = keyValues.Substring(headerSize, newValueSizes[i]);
					break;
				default:
					changedKeys[i].NewValue = null;
					break;
			}

			headerSize += newValueTypes[i] != (int)iCloudValueType.iCloudDataNotSet ? newValueSizes[i] : 0;
		}

		iCloudExternalChange	changedKeyValues = new iCloudExternalChange();
		changedKeyValues.Reason = (iCloudChangeReason)changeReason;
		changedKeyValues.ChangedKeyValues = changedKeys;
		if (Instance.ExternalChanges != null)
			Instance.ExternalChanges(changedKeyValues);
	}
#endregion
}

#if UNITY_IPHONE
//this is a wrapper for iCloudExtern methods
//you can also call these externs directly if you only need thread-safe behaviours
public class iCloudExtern {
	const string importString = "__Internal";

	[DllImport (importString)]
	public static extern void CloudInit(bool logging);
	
	[DllImport (importString)]
	public static extern void CloudDataSetInt(string key, int value);

	[DllImport (importString)]
	public static extern bool CloudDataGetInt(string key, ref int value);
	
	[DllImport (importString)]
	public static extern void CloudDataSetFloat(string key, float value);

	[DllImport (importString)]
	public static extern bool CloudDataGetFloat(string key, ref float value);
	
	[DllImport (importString)]
	public static extern void CloudDataSetString(string key, string value);
		
	[DllImport (importString)] 
	public static extern bool CloudDataGetString(string key, out IntPtr value);

	[DllImport (importString)]
	public static extern bool CloudDataHasKey(string key);

	[DllImport (importString)]
	public static extern void CloudDataDeleteKey(string key);

	[DllImport (importString)]
	public static extern void CloudDataDeleteAll ();

	[DllImport (importString)]
	public static extern void CloudDataSave();

	[DllImport (importString)]
	public static extern void FreeMemory(IntPtr pointer);

	[DllImport (importString)]
	public static extern bool IsJailbroken();
}
#elif UNITY_TVOS
//this is a wrapper for iCloudExtern methods
//you can also call these externs directly if you only need thread-safe behaviours
public class iCloudExtern {
	const string importString = "__Internal";
	
	[DllImport (importString)]
	public static extern void CloudInit(bool logging);
	
	[DllImport (importString)]
	public static extern void CloudDataSetInt(string key, int value);

	//int* value
	[DllImport (importString)]
	public static extern bool CloudDataGetInt(string key, ref int value);
	
	[DllImport (importString)]
	public static extern void CloudDataSetFloat(string key, float value);

	//float* value
	[DllImport (importString)]
	public static extern bool CloudDataGetFloat(string key, ref float value);
	
	[DllImport (importString)]
	public static extern void CloudDataSetString(string key, string value);
	
	[DllImport (importString)]
	public static extern bool CloudDataGetString(string key, out IntPtr value);

	[DllImport (importString)]
	public static extern bool CloudDataHasKey(string key);

	[DllImport (importString)]
	public static extern void CloudDataDeleteKey(string key);

	[DllImport (importString)]
	public static extern void CloudDataDeleteAll ();
	
	[DllImport (importString)]
	public static extern void CloudDataSave();
	
	[DllImport (importString)]
	public static extern void FreeMemory(IntPtr pointer);

	[DllImport (importString)]
	public static extern bool IsJailbroken();
}
#endif
