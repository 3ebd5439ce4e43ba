using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;
using Newtonsoft.Json;

public class DemoTestScript : MonoBehaviour {

	public Text 			m_scrollMsg;
	public Text 			m_settingFilePath;
	public Toggle          m_isLiveOn;
	public Toggle          m_isStagingOn;
	public Toggle          m_isPrelaunchOn;

	private string 			pathStr;

	private WaitForFixedUpdate 	m_yieldFixUpdate;

	void Start() {
		#if UNITY_EDITOR
		pathStr = System.IO.Directory.GetParent(Application.dataPath).Parent.ToString();
		#elif UNITY_IPHONE
		pathStr = System.IO.Directory.GetParent(Application.dataPath).ToString();
		#elif UNITY_ANDROID
		pathStr = Application.persistentDataPath;
		#else
		pathStr = Application.dataPath;
		#endif

		m_settingFilePath.text = pathStr + "/config.json";

		m_yieldFixUpdate = new WaitForFixedUpdate ();

		m_scrollMsg.text = string.Empty;
	}

	public void OnAnalysisClicked() {
		AppendScrollMsg ("Reading Config File", true);
		AppSettings settings = readConfiFile (m_settingFilePath.text);
		if (settings != null && settings.apps.Count > 0) {
			StartCoroutine (runTransactionTest (settings));
		} else {
			AppendScrollMsg ("No App Setting Found! Check your Config File", true);
		}
	}

	//file Loading process
	private AppSettings readConfiFile(string _path) {
		string content = File.ReadAllText (_path);
		if (string.IsNullOrEmpty (content)) {
			return null;
		}
		return JsonUtility.FromJson<AppSettings> (content);
	}

	private string readReceipts(string _path) {
		if (File.Exists (_path)) {
			return File.ReadAllText (_path);
		}
		return string.Empty;
	}

	private void AppendScrollMsg(string _content, bool _breakLine = false) {
		m_scrollMsg.text += _content;
		if (_breakLine) {
			m_scrollMsg.text += "\n===========================================\n";
		}
	}

	//Demo Process

	private IEnumerator runTransactionTest(AppSettings _appSettings) {
		m_scrollMsg.text = string.Empty;
		AppendScrollMsg("\n");
		for(int index = 0; index < _appSettings.apps.Count; ++index) {
			yield return StartCoroutine (runAppSetting (_appSettings, index));
			AppendScrollMsg(string.Empty, true);
		}
	}

	//for each App Setting Run the Two Test
	//1. Test URL Connection
	//2. Test the Transaction
	private IEnumerator runAppSetting(AppSettings _appSettings, int index) {
		AppendScrollMsg ("<color=#ffffffff>" + _appSettings.apps[index].name + "</color>\n----------------------------------------------------------\n");

		#region  Common Setting For Staging,Prelaunch and Live
		string _password = _appSettings.apps[index].password;

		string _iOSReceiptUrl = string.Format (_appSettings.receipt_iosUrl, _appSettings.apps[index].name);
		string _androidReceiptUrl = string.Format (_appSettings.receipt_androidUrl, _appSettings.apps[index].name);
		string _xiaoMiReceiptUrl = string.Format (_appSettings.receipt_xiaoMiUrl, _appSettings.apps[index].name);
		#endregion

		#region  Staging Setting
		if (m_isStagingOn.isOn) {
			AppendScrollMsg ("<b>Staging Server: </b>\n");
			string _checkAliveUrl = string.Format (_appSettings.checkUrl, _appSettings.stagingUrl, _appSettings.apps[index].url_name);
			string _transactionUrl = string.Format (_appSettings.transactionUrl, _appSettings.stagingUrl, _appSettings.apps[index].url_name, _appSettings.version);
			yield return StartCoroutine (runCheckAndTransaction (_password, _checkAliveUrl, _transactionUrl, _iOSReceiptUrl, _androidReceiptUrl, _xiaoMiReceiptUrl));
			AppendScrollMsg("\n");
		}
		#endregion

		#region  Prelaunch Setting
		if (m_isPrelaunchOn.isOn && _appSettings.apps[index].name != "TestApp") {
			AppendScrollMsg ("<b>Prelaunch Server: </b>\n");
			string _checkAliveUrl = string.Format (_appSettings.checkUrl, _appSettings.pre_productionUrl, _appSettings.apps[index].url_name);
			string _transactionUrl = string.Format (_appSettings.transactionUrl, _appSettings.pre_productionUrl, _appSettings.apps[index].url_name, _appSettings.version);
			yield return StartCoroutine (runCheckAndTransaction (_password, _checkAliveUrl, _transactionUrl, _iOSReceiptUrl, _androidReceiptUrl, _xiaoMiReceiptUrl));
			AppendScrollMsg("\n");
		}
		#endregion

		#region  Live Server Setting
		if (m_isLiveOn.isOn && _appSettings.apps[index].name != "TestApp") {
			AppendScrollMsg ("<b>Live Server: </b>\n");
			string _checkAliveUrl = string.Format (_appSettings.checkUrl, _appSettings.productionUrl, _appSettings.apps[index].url_name);
			string _transactionUrl = string.Format (_appSettings.transactionUrl, _appSettings.productionUrl, _appSettings.apps[index].url_name, _appSettings.version);
			yield return StartCoroutine (runCheckAndTransaction (_password, _checkAliveUrl, _transactionUrl, _iOSReceiptUrl, _androidReceiptUrl, _xiaoMiReceiptUrl));
			AppendScrollMsg("\n");
		}
		#endregion
	}

	//For Both Kinds of Tests.
	private IEnumerator runCheckAndTransaction(string _password, string _checkAliveUrl, string _transactionUrl, string _iOSReceiptUrl, string _androidReceiptUrl, string _xiaoMiReceiptUrl) {
		AppendScrollMsg ("\t<b>Check Alive: </b>\n\t\t<b>URL:</b>\n\t\t\t" + _checkAliveUrl + "\n");
		yield return StartCoroutine (runCheckAliveURL (_checkAliveUrl));

		AppendScrollMsg("\n\t<b>Check Receipts: </b>\n\t\t<b>URL:</b>\n\t\t\t" + _transactionUrl + "\n");
		ISec _sec = new ISec(_password);

		byte[] iOSReceipts = _sec.Encrypt(readReceipts(pathStr + _iOSReceiptUrl));
		byte[] androidReceipts = _sec.Encrypt(readReceipts(pathStr + _androidReceiptUrl));
		string xiaoMiContent = readReceipts (pathStr + _xiaoMiReceiptUrl);
		byte[] xiaoMiReceipts = _sec.Encrypt(xiaoMiContent);
		AppendScrollMsg("\t\t<b>Result:</b>\n");
		yield return StartCoroutine (runTransactionURL ("iOS", _transactionUrl, iOSReceipts, _sec));
		yield return StartCoroutine (runTransactionURL ("Android", _transactionUrl, androidReceipts, _sec));
		if (!string.IsNullOrEmpty (xiaoMiContent)) {
			yield return StartCoroutine (runTransactionURL ("XiaoMi", _transactionUrl, xiaoMiReceipts, _sec));
		}
	}

	private IEnumerator runTransactionURL(string _service, string _url, byte[] _dataIn, ISec _isec) {
		if (_dataIn != null && _dataIn.Length > 0) {
			WWW submissionWWW;
			try {
				submissionWWW = new WWW(_url, _dataIn);
			}
			catch (System.Exception e) {
				AppendScrollMsg ("\t\t\t" + _service + "=> " + parseCode(IAPCode.CLIENT_ERROR) + ": " + e.Message + "\n");
				yield break;
			}

			while(!submissionWWW.isDone) yield return null;

			if (!string.IsNullOrEmpty (submissionWWW.error)) {
				int code = 0;
				if (submissionWWW.responseHeaders.ContainsKey ("STATUS")) {
					code = parseResponseCode (submissionWWW.responseHeaders ["STATUS"]);
				}

				if (code == 550) {
					try {
						Dictionary<string,object> result = JsonConvert.DeserializeObject<Dictionary<string, object>>(submissionWWW.text);
						AppendScrollMsg ("\t\t\t" + _service + "=> " + parseCode ((IAPCode)((long)result["status"])) + ":" +result["message"].ToString() + "\n");
					}
					catch {
						AppendScrollMsg ("\t\t\t" + _service + "=> <color=#800000ff>Try Catch Error Happens:" + submissionWWW.error + "</color>\n");
					}
				} else {
					AppendScrollMsg ("\t\t\t" + _service + "=> <color=#800000ff>" + submissionWWW.error + "</color>\n");
				}
			} else {
				string outData = string.Empty;

				if (submissionWWW.bytesDownloaded == 0) {
					AppendScrollMsg ("\t\t\t" + _service + "=> " + parseCode (IAPCode.SERVER_OUT_EMPTY) + "\n");
				} else if (_isec.TryDecrypt (submissionWWW.bytes, out outData)) {
					AppendScrollMsg ("\t\t\t" + _service + "=> " + parseCode (IAPCode.SUCCESS) + " \n");
					AppendScrollMsg("\t\t\tContent:\n");

					#region API calls

					outData.Trim();
					List<IAPVerifyResult> results = JsonConvert.DeserializeObject<List<IAPVerifyResult>> (outData);

					for (int i = 0; i < results.Count; ++i) {
						AppendScrollMsg ("\t\t\t\t" + results[i].productId + " : " + parseCode(results[i].result) + "\n");
					}
				
					#endregion
				} else {
					AppendScrollMsg ("\t\t\t" + _service + "=> " + parseCode (IAPCode.CLIENT_DECRYPT) + "\n");	
				}
			}
		} else {
			AppendScrollMsg ("\t\t\t" + _service + "=> " + parseCode(IAPCode.SERVER_IN_EMPTY) + "\n");
		}
	}

	private IEnumerator runCheckAliveURL(string _url) {

		WWW _wwwCheck = new WWW(_url);
		while (!_wwwCheck.isDone) {
			yield return m_yieldFixUpdate;
		}

		if (string.IsNullOrEmpty (_wwwCheck.error)) {
			#region API Implementation
			IAPStatus result = JsonUtility.FromJson<IAPStatus> (_wwwCheck.text);
	
			string versions = string.Empty;
			for(int index = 0; index < result.versions.Count; ++index) {
				versions += result.versions[index];
				if (index < result.versions.Count - 1) {
					versions += ",";
				}
			}

			AppendScrollMsg("\t\t<b>Result</b> \n\t\t\tstatus: " + parseCode(result.status) + " , versions:" + versions + "\n");
			#endregion
		} else {
			AppendScrollMsg("\t\t<b>Result</b> \n\t\t\t<color=#800000ff>Error : " + _wwwCheck.error + "</color>\n");
		}
	}

	#region Parser

	private string parseCode(IAPCode _code) {
		if (_code == IAPCode.SUCCESS) {
			return "<color=#00df00ff>" + _code.ToString() + "</color>";
		}

		return "<color=#800000ff>" + _code.ToString() + "</color>";
	}

	protected int parseResponseCode(string statusLine)
	{
		int code = 0;
		string[] split = statusLine.Split(' ');
		if(split.Length < 3) {
			if (IAPSetting.isLogging) {
				Debug.LogError("invalid response status: " + statusLine);		
			}
		} else {
			if(!int.TryParse(split[1], out code) && IAPSetting.isLogging) {
				Debug.LogError("invalid response code: " + split[1]);
			}
		}
		return code;
	}
	#endregion
}

[System.Serializable]
public class AppSetting {
	public string name;
	public string password;
	public string url_name;
}

[System.Serializable]
public class AppSettings {
	public string stagingUrl;
	public string productionUrl;
	public string pre_productionUrl;
	public string checkUrl;
	public string transactionUrl;
	public string receipt_iosUrl;
	public string receipt_androidUrl;
	public string receipt_xiaoMiUrl;
	public int version;
	public List<AppSetting> apps;

	public override string ToString() {
		return string.Format ("[AppSettings]\nstagingUrl: {0}\nproductionUrl:{1}\npreLaunchUrl:{2}", stagingUrl, productionUrl, pre_productionUrl);
	}
}
