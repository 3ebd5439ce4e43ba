/*
 * Second splash stage and loading sequence. Initialize plays a white fade, and FadeFinish starts
 * the audio and loads the MainGame scene asynchronously. StartLoading arms Update to wait for
 * cloud authentication, after which Essentials is initialized following a one-second delay.
 * FinishAnimation shows a short slate animation with its sound and then plays the fade-in.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using UniRx;

namespace Belvovia
{
	public class SplashScreen2 : MonoBehaviourSingleton<SplashScreen2> {
	    public Image progressBarImg;
	    public RectTransform progressBarBackground;
	    private bool start;
	    public float progress;
	    public GameObject animSlate;
	    private bool animDone;
		public GameObject LoadingScreen;
		public GameObject storyPanel;

		public Animator fadeAnim;
		public AudioSource source;
		public AudioClip slateSound;
		public Essentials essential;
		public Text VersionCode;
		public BoolReactiveProperty authDone = new BoolReactiveProperty (false);

		private bool story;
		private string storyKey = "player/story";

	    void Awake() {
			// Keeps the loading screen and story panel alive across the MainGame scene load.
			DontDestroyOnLoad(LoadingScreen);
			DontDestroyOnLoad(storyPanel);
			VersionCode.text = Application.version;

	    }

		public void Initialize(){
			progress = 0;
			fadeAnim.Play ("Fade from white");
		}

		public void FadeFinish(){
			source.Play ();
	    	Progress(0.1f, "loadingscene");
			SceneManager.LoadSceneAsync ("MainGame");
			Timing.RunCoroutine (fakeProgress ());
		}

		IEnumerator<float> fakeProgress(){
			yield return Timing.WaitForSeconds (1f);
			Progress (0.05f, "fakeProgress");
			yield return Timing.WaitForSeconds (1f);
			Progress (0.05f, "fakeProgress");
		}

	    public void StartLoading(){
			start = true;
			// With no value saved under the story key, story is set true; nothing here sets it
			// back to false.
			if(!Persistence.Exists(storyKey)){
				story = true;
			}
	    }

	    void Update(){
	        // start is cleared before the coroutine begins, so the delayed initialization runs
	        // once per StartLoading call instead of on every frame while authDone stays true.
	        if(start && MonoBehaviourSingleton<CloudLogin>.Instance.authDone.Value){
				start = false;
				Timing.RunCoroutine (delayInitialize ());
	        }
	    }

		IEnumerator<float> delayInitialize(){
			yield return Timing.WaitForSeconds (1f);
			Progress(0.1f, "networkDone");
			essential.Initialize (null);
		}

	    public void Progress(float progress, string msg){
	    }

	    public void FinishAnimation(){
	        Timing.RunCoroutine(spineAndFade());
			GlobalGameEvent.OnFinishLoading (DateTime.Now.Second);
		}

	    /// <summary>
	    /// The slate shows for 0.6 s before its sound plays and hides 0.3 s later, so the fade-in
	    /// starts 0.9 s after the slate appears.
	    /// </summary>
	    IEnumerator<float> spineAndFade(){
			animSlate.SetActive(true);
			yield return Timing.WaitForSeconds (0.6f);
			source.clip = slateSound;
			source.Play ();

			yield return Timing.WaitForSeconds (0.3f);
			animSlate.SetActive(false);
			fadeAnim.Play ("FadeIn");
	    }

		void changeScene(){
			if(story){
				storyPanel.SetActive(true);	
			}else{
				PlayerPersistence.Instance.OpenGame();
			}
			LoadingScreen.SetActive(false);
		}
	}
}
