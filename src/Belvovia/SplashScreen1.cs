/*
 * First splash stage: it keeps the screen awake and reports the game start. When finishAnim is
 * called, it hides its parent and starts the second splash stage half a second later.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using System;

namespace Belvovia
{
	public class SplashScreen1 : MonoBehaviour
	{
		AsyncOperation asyncop;
		public AudioSource source;
		public SplashScreen2 splashScreen2;
		bool finishanim;

		void Start(){
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			finishanim = false;
			// Passes only the current second of the minute, a value from 0 to 59.
			GlobalGameEvent.OnStartGameDesign (DateTime.Now.Second);   
		}

		public void finishAnim(){
			transform.parent.gameObject.SetActive (false);
			Timing.RunCoroutine (delaySplashscreen ());
		}

		IEnumerator<float> delaySplashscreen(){
			yield return Timing.WaitForSeconds (0.5f);
			splashScreen2.Initialize ();
		}

		public void PlayAudio(){
			source.Play ();
		}
	}

}
