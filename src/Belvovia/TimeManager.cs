/*
 * Keeps the game clock. CurrTime is the last known server time and secondsInGame counts local
 * seconds since then, so CurrentTimePlusInGame estimates the current moment. Update fires the
 * static OnTick event once per accumulated second. Each time secondsInGame crosses a 300-second
 * boundary, it refreshes the server time, saves play time and sends the cloud save. Static Pause
 * and unPause events broadcast to any subscribers without any state of their own.
 */
using System;
using UnityEngine;
using UniRx;

namespace Belvovia
{
    public class
    TimeManager : MonoBehaviourSingleton<TimeManager>
    {
        public static event TimeTickDelegate onTickE;
        public delegate void TimeTickDelegate(float deltaTime);

        public static void OnTick(float deltaTime)
        {
            if (onTickE != null)
            {
                onTickE(deltaTime);
            }
        }
        public static event TimeManage PauseEvent;
        public static void Pause()
        {
            if (PauseEvent != null)
            {
                PauseEvent();
            }
        }
        public static event TimeManage unPauseEvent;
        public static void unPause()
        {
            if (unPauseEvent != null)
            {
                unPauseEvent();
            }
        }

        public delegate void TimeManage();
        [HideInInspector]
        public float deltaTime;
        public float secondsInGame;
        public DateTime CurrTime;
        private static float _durationTime;
        private static float _durationProgress;
        private static string _finishMovieDurationkey;

        #region Play Time
        public const string playTimeKey = "player/playTime";
        private float playTime;
        #endregion

        private string CurrentTimeKey = "player/currentTime";

        private bool startTickTock = false;
        private float timer;

        public void Start()
        {
            secondsInGame = 0.0f;
            deltaTime = 1.0f;
            
            if (Persistence.Exists(CurrentTimeKey))
            {
                // Restores the last saved server time; if none exists, CurrTime keeps its default
                // DateTime value until getServerTime succeeds.
                CurrTime = Utility.ObjectConversion<DateTime>(Persistence.LoadObject(CurrentTimeKey));
            }
            
            // Marks Database.TimeDone true again, once the stored time has been restored.
            MonoBehaviourSingleton<Database>.Instance.TimeDone.Value = true;
            startTickTock = true;
        }

        public DateTime CurrentTimePlusInGame()
        {
            return CurrTime.AddSeconds((double)secondsInGame);
        }

        private void Update()
        {
            //jalankan OnTick tiap 1 detik
            if (startTickTock)
            {
                timer += Time.deltaTime;
                if (timer >= 1.0f)
                {
                    OnTick(1f);
                    // Subtracting one second instead of resetting keeps the remainder: timer 1.3
                    // fires a tick and carries 0.3. At most one tick fires per frame, so a
                    // 2.5-second frame fires one and leaves 1.5 for the next frame.
                    timer = timer - 1.0f;
                }

                //save progressDate setiap 5 menit
                float previousSeconds = secondsInGame;
                secondsInGame += Time.deltaTime;
                // Fires when a 300-second multiple is crossed: 299.9 to 300.05 changes the floor
                // from 0 to 1. A successful getServerTime resets secondsInGame to 0, so the next
                // save comes about 300 seconds later.
                if (Mathf.Floor(secondsInGame / 300f) > Mathf.Floor(previousSeconds / 300f))
                {
                    getServerTime();
                    SavePlayTime();
                    MonoBehaviourSingleton<CloudSavePersistence>.Instance.SendToServer();
                }
            }
        }

        public void saveDurationTime(float durationTime, float durationProgress, string finishMovieDurationkey)
        {
            // Stores an absolute finish time, the estimated now plus the remaining duration. For
            // example, 600 - 450 gives a moment 150 seconds after CurrentTimePlusInGame.
            Persistence.SaveToString(CurrentTimePlusInGame().AddSeconds(durationTime - durationProgress), finishMovieDurationkey);
        }

        public void getServerTime(Action<bool, DateTime?> callback = null)
        {
            // A null dateTime means the request failed: CurrTime and secondsInGame stay unchanged
            // and the callback receives false.
            MonoBehaviourSingleton<GameServiceManager>.Instance.GetServerTime((dateTime) =>
            {
                if (dateTime != null)
                {
                    DateTime temp = (DateTime)dateTime;
                    CurrTime = temp;
                    secondsInGame = 0f;
                    Persistence.SaveToString<DateTime>(temp, CurrentTimeKey);
                    if (callback != null)
                        callback(true, temp);
                }
                else
                {
                    if (callback != null)
                        callback(false, null);
                }
            });
        }

        public void SavePlayTime()
        {
            float temp;
            // Measures elapsed game time since the previous save. playTime starts at 0, so the
            // first call counts from startup; the result is added to the persisted total.
            float elapsed = Time.time - playTime;
            playTime = Time.time;
            if (Persistence.Exists(playTimeKey))
            {
                temp = Utility.ObjectConversion<float>(Persistence.LoadObject(playTimeKey));
                temp += elapsed;
            }
            else
            {
                temp = elapsed;
            }

            Persistence.SaveToString(temp, playTimeKey);
        }
    }
}
