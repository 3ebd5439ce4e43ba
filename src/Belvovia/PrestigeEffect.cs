/*
 * Plays the prominence sequence and then opens the prestige claim popup. ProminenceEffect starts
 * one MEC coroutine that first stores the golden ticket and coin values, raises the prominence
 * event, calls Prestige.OnPrestige and adds an achievement point. It then runs the visuals: the
 * HUD closes, the screen fades to white, the director walks off, a seven-second loading bar runs,
 * and the clouds and HUD return. The waits add up to 0.3 + 2 + 11 + 1.2 = 14.5 seconds before the
 * claim state is pushed.
 */
using System.Collections.Generic;
using MovementEffects;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Spine.Unity;
using UniRx;

using Belvovia.PopUp;
using Belvovia.Achievements;

namespace Belvovia
{
	public class PrestigeEffect : MonoBehaviour
	{
		public Transform director;
		public GameObject LoadingScreen;
		public RectTransform BarLine;
		public  Image BarProgress;
		public Text TitleLoading;
		public Text InfoLoading;
		public Text LoadingTitle;
		public BuildingScrollSnapRect scrollSnap;
		public TopUIPrimaryView closeHUD;
		public TopUISecondaryView closeSecondHUD;
		public RectTransform Buildings;
		public Animator WhiteScreen;
		public Animator Cloud;
		public AudioClip FadeToWhite;
		public SkeletonAnimation DirectorAnim;
		[HideInInspector]
		public string tempCoin = "temp/coin";
		[HideInInspector]
		public string tempTicket = "temp/ticket";

		public void ProminenceEffect()
		{
			Timing.RunCoroutine (prominenceEffect());
		}

		IEnumerator<float> prominenceEffect()
		{
			TitleLoading.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/ANIMATION_PROMINENCELOADING_TITLE");
			InfoLoading.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/ANIMATION_PROMINENCELOADING_INFO");
			LoadingTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/ANIMATION_PROMINENCELOADING_LOADING_INFO");

			Cloud.gameObject.SetActive (false);
			Cloud.Play ("Idle");
			PrestigePopUpPresenter.Instance.goldenTicket = TrophyTablePresenter.incomeGoldenTicket;
			Persistence.SaveToString (Database.Prestige.coinPerProminence, tempCoin);
			Persistence.SaveToString (TrophyTablePresenter.incomeGoldenTicket, tempTicket);
			GlobalGameEvent.OnProminence (PlayerPersistence.Instance.directorLevel.Value);
			Prestige.OnPrestige ();
			AchievementPresenter.Instance.AddPoint (AchievementTypes.PROMINENCE, 1);

			// Setting isMenuSection to false also makes subscribers such as CircleOfflinePresenter
			// slide their menus closed.
			FSM.Instance.isMenuSection.Value = false;
			scrollSnap.enabled = false;
			WhiteScreen.gameObject.SetActive (true);
			closeHUD.CloseMenu ();
			closeSecondHUD.CloseMenu ();
			yield return Timing.WaitForSeconds (0.3f);
			GlobalGameEvent.OnSendCloudProminence ();

			director.localScale = new Vector2(1f, director.localScale.y);
			WhiteScreen.gameObject.SetActive (true);
			SoundEffect.Instance.PlaySound(FadeToWhite);
			WhiteScreen.Play ("PrestigeWhiteScreen");
			BuildingScrollSnap.Instance.ParallaxMove(4,2f);
			DirectorAnim.state.SetAnimation (0, "move", true);
			yield return Timing.WaitForSeconds (2f);
			director.DOMoveX(4f,1f).OnComplete (()=>
				{
					LoadingScreen.SetActive(true);
					BarProgress.DOFillAmount(1f,7);
					// Moves the line to the parent's width over the same 7 seconds, so it tracks
					// the fill reaching 1.
					BarLine.DOAnchorPosX(BarLine.parent.GetComponent<RectTransform>().rect.width,7);
					WhiteScreen.gameObject.SetActive (false);
					scrollSnap.enabled = true;
					scrollSnap.LerpToPage(3);
					director.transform.localPosition = new Vector3(0,director.transform.localPosition.y,director.transform.localPosition.z);
				});
			// This wait starts with the 1-second walk. The 7-second bar then ends about 8 seconds
			// in, which leaves about 3 seconds at full before the loading screen hides.
			yield return Timing.WaitForSeconds (11);
			LoadingScreen.SetActive(false);
			Cloud.gameObject.SetActive (true);
			Cloud.Play ("Action");
			// Resets the bar and line so a later prominence starts from empty.
			BarProgress.fillAmount = 0;
			BarLine.anchoredPosition = new Vector2(0,BarLine.anchoredPosition.y);
			DirectorAnim.state.SetAnimation (0, "idle", true);
			closeHUD.OpenMenu();
			closeSecondHUD.OpenMenu();
			yield return Timing.WaitForSeconds (1.2f);
			FSM.Instance.PushState (FSM.Instance.statePopUpPrestigeClaim, TransitionType.PopUp, this);
		}
		#region Initializer
		private static PrestigeEffect instance;

		public static PrestigeEffect Instance
		{
			get
			{
				if (!instance)
				{
					instance = FindObjectOfType<PrestigeEffect>();
					
				}
				return instance;
			}
		}
		#endregion
	}
}
