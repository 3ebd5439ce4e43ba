/*
 * Compares the cloud save stored in the user's "SaveData" field with local Persistence values, key
 * by key in priority order, and routes the player through FSM popups. Load starts a user sync
 * whose result arrives in onSyncUserDone. getDataIntoMessage reads and parses the cloud JSON,
 * decides whether the two sides differ, fills keysDisplay and opens the cloud comparison popup
 * with this object. LoadCloud then copies the cloud values into local Persistence, while LoadLocal
 * keeps the device data. canSave starts false and is set true by ChangeToMainMenu, and most
 * branches choose ChangeToMainMenu while it is false and a popup once it is true.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Belvovia {
public class CloudSavePersistence : MonoBehaviourSingleton<CloudSavePersistence>
{
    [HideInInspector] private string id;
    /// <summary>
    /// Filled from jsonCloud in getDataIntoMessage. LoadCloud iterates it, so that step must have
    /// run first.
    /// </summary>
    private Dictionary<string, string> saveData;
    /// <summary>
    /// Order decides the outcome: the first key whose values differ wins. Index 0 and index 7 are
    /// also read for display, so at least eight entries are needed.
    /// </summary>
    public string[] keysPriority;
    private JObject jsonSave, jsonCloud;
    public bool canSave;
    private bool load;
    /// <summary>
    /// Summary strings for the comparison popup: [0] is the abbreviated value of keysPriority[0],
    /// [1] is the abbreviated "player/gem", and [2] is keysPriority[7] formatted as day time.
    /// </summary>
    public string[] keysDisplay = new string[3];
    private void Awake()
    {
        jsonSave = new JObject();
    }

    public void Save(string Key, string Data)
    {
    }

    public void Delete(string Key)
    {
        // Removes the key only when it is present in the pending JSON.
        if(jsonSave != null && jsonSave.Property(Key) != null)
            jsonSave.Remove(Key);
    }

    public void SendToServer()
    {
    }
    void onSaveDataDone(PFCode _result, Parse.ParseException.ErrorCode _parseErrorCode, string _msg) {
	}
    void onSaveSyncUserDone(PFCode _result, Parse.ParseException.ErrorCode _parseErrorCode, string _msg) {
	}
    void onSyncUserDone(PFCode _result, Parse.ParseException.ErrorCode _parseErrorCode, string _msg) {
		// OK only sets the load flag; any other result goes through ChangeToMainMenu.
		if(_result == PFCode.OK) {
            load= true; 
        } 
        else
        {
            ChangeToMainMenu();
        }
	}

    /// <summary>
    /// Only flips canSave to true, so later calls take the popup branches instead.
    /// </summary>
    public void ChangeToMainMenu()
    {
        if(!canSave)
            canSave = true;
    }

    private void getDataIntoMessage() {
		// With no current user or no user data loaded, nothing happens.
		if(ParseAgent.Instance.IsCurrentUserAvailable && ParseAgent.Instance.IsUserDataAvailable)
        {
            object data = ParseAgent.Instance.getUserData("SaveData");

            if(data != null)
            {
                jsonCloud = JObject.Parse(ParseAgent.Instance.getUserData("SaveData").ToString());
                if(jsonCloud!= null)
                {   
                for( int i = 0; i < keysPriority.Length; i++)
                {
                    // A priority key that is missing or null in the cloud ends the check before
                    // the comparison popup. If canSave is false the code calls ChangeToMainMenu;
                    // otherwise it opens the update popup with "done".
                    if(jsonCloud.Property(keysPriority[i]) == null)
                        {
                            if(!canSave)
                                ChangeToMainMenu();
                            else
                                FSM.Instance.GoToClearState(FSM.Instance.statePopUpUpdate, TransitionType.PopUp,"done");
                            return;
                        }
                    else if(jsonCloud.Property(keysPriority[i]).Value == null)
                        {
                            if(!canSave)
                                ChangeToMainMenu();
                            else
                                FSM.Instance.GoToClearState(FSM.Instance.statePopUpUpdate, TransitionType.PopUp,"done");
                            return;
                        }


                    // Both sides are compared as floats. For example, with keys {a, b}, a equal at
                    // 5 and b at cloud 4 versus device 3, a continues and b breaks out to the
                    // comparison popup. Equality on every key takes the same exit as a missing
                    // key. A device value above the cloud value returns through ChangeToMainMenu
                    // while canSave is false. A key absent on the device also breaks out to the
                    // popup.
                    if(Persistence.Exists(keysPriority[i])) {
                        float deviceValue = Utility.ObjectConversion<float>(Persistence.LoadObject(keysPriority[i]));
                         float cloudValue = (float)jsonCloud.Property(keysPriority[i]).Value;
                        if(deviceValue == cloudValue)
                        {
                            if(i >= keysPriority.Length - 1)
                            {
                                if(!canSave)
                                    ChangeToMainMenu();
                                else
                                    FSM.Instance.GoToClearState(FSM.Instance.statePopUpUpdate, TransitionType.PopUp,"done");
                                return;
                            }
                            continue;
                        }
                        else if(cloudValue > deviceValue)
                        {
                            
                            break;
                        }
                        else if(cloudValue < deviceValue)
                        {
                            if(!canSave)
                            {
                                ChangeToMainMenu();
                                return;
                            }
                            break;
                        }
                    } 
                    else
                    {
                        break;
                    }
                }

                // Converts every cloud value to its string form for LoadCloud.
                saveData = jsonCloud.ToObject<Dictionary<string,string>>();

                foreach(string key in saveData.Keys) {
                    if(key == keysPriority[0])
                    {
                        keysDisplay[0] = Utility.ToAbbreviation(double.Parse(jsonCloud.Property(key).Value.ToString()), false);
                    }
                    else if(key == "player/gem")
                    {
                        keysDisplay[1] = Utility.ToAbbreviation(double.Parse(jsonCloud.Property(key).Value.ToString()), false);
                    }
                    else if(key == keysPriority[7])
                    {
                        keysDisplay[2] = Utility.ToDayTime(float.Parse(jsonCloud.Property(key).Value.ToString()), true, false);
                    }
                }
                }
                // Reached after any break, or at once when keysPriority is empty. Passing this
                // lets the popup call LoadCloud or LoadLocal.
                FSM.Instance.GoToClearState(FSM.Instance.statePopUpCloudComparison, TransitionType.PopUp,this);
            }
            else if(canSave)
            {
                FSM.Instance.GoToClearState(FSM.Instance.statePopUpError, TransitionType.PopUp, null);
            }
            else
            {
                ChangeToMainMenu();
            }
            
        }
	}
    /// <summary>
    /// Writes each cloud key's string value to Persistence and to Save, then calls SendToServer.
    /// The callback runs only when canSave was already true, because the other branch calls
    /// ChangeToMainMenu instead.
    /// </summary>
    public void LoadCloud(Action callback)
    {
        foreach(string key in saveData.Keys) {
                Persistence.SaveToString<string>(jsonCloud.Property(key).Value.ToString(), key);
                Save(key, jsonCloud.Property(key).Value.ToString());
            }
            SendToServer();
            if(!canSave)
                ChangeToMainMenu();
            else if(callback != null)
            callback();
    }

    /// <summary>
    /// Keeps the device data. Before canSave is set it calls ChangeToMainMenu and SendToServer;
    /// afterwards it opens the update popup with "done".
    /// </summary>
    public void LoadLocal()
    {
        if(!canSave)
        {
            ChangeToMainMenu();
            SendToServer();
        }
        else
          FSM.Instance.GoToClearState(FSM.Instance.statePopUpUpdate, TransitionType.PopUp,"done");
    }
    public void Load()
    {
        // The outcome arrives asynchronously in onSyncUserDone.
        ParseAgent.Instance.syncCurrentUser(new onPFDelegate(onSyncUserDone));
    }
}
}
