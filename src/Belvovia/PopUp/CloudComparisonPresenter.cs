/*
 * Drives the popup state in which the player chooses between a cloud save and the local save.
 * OnEnter expects customData to be a CloudSavePersistence, passes its keysDisplay to the view, and
 * subscribes both choice buttons into disposables. Those subscriptions are cleared on both enter
 * and exit. Choosing local hides Background and calls LoadLocal. Choosing cloud hides Background
 * and calls LoadCloud with OpenRestartPanel as its callback, which moves the FSM to the update
 * popup with "restart".
 */
using System;
using UnityEngine;
using UniRx;
using Syralia.FSM;
using Belvovia;
using UnityEngine.UI;

namespace Belvovia.PopUp
{
	public class CloudComparisonPresenter : PopUpLargePresenter
	{
		public CloudComparisonView view;

		public GameObject Background;

		private static CloudComparisonPresenter instance;
		/// <summary>
		/// The presenter is found lazily. The first access, or any access after the cached object
		/// was destroyed, searches the scene, and returns null if no presenter exists.
		/// </summary>
		public static CloudComparisonPresenter Instance
		{
			get
			{
				if (!instance)
				{
					instance = FindObjectOfType(typeof(CloudComparisonPresenter)) as CloudComparisonPresenter;
				}
				return instance;
			}
		}

		public void Init()
		{
			view.Initialize();
		}

		public override void OnEnter(IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
		{
			base.OnEnter(previous, customData, cause, type);
			defaultThings.Open();
			// Clearing before subscribing drops any subscriptions left from an earlier entry, so
			// each click runs its handler once.
			disposables.Clear();
			LoadingPopUpPresenter.Instance.Close();

			// The cast gives null for any other data type, so a caller must pass the save object.
			CloudSavePersistence cloudcomparison = customData as CloudSavePersistence;

			view.Open(cloudcomparison.keysDisplay);
			view.chooseCloudButton.OnClickAsObservable()
				.Subscribe(_ =>
				{
					loadCloud();
				}).AddTo(disposables);

			view.chooseLocalButton.OnClickAsObservable()
				.Subscribe(_ =>
				{
					Background.SetActive(false);
					CloudSavePersistence.Instance.LoadLocal();
				}).AddTo(disposables);

			// Background is shown only while this presenter's own object is active.
			if (gameObject.activeSelf)
			{
				Background.SetActive(true);
			}
			
		}

		public override void OnExit(TransitionCause cause, TransitionType type)
		{
			base.OnExit(cause, type);
			if (disposables.Count > 0)
			{
				disposables.Clear();
			}
			view.Close();
		}

		private void loadCloud()
		{
			if (Background.activeInHierarchy)
			{
				Background.SetActive(false);
			}

			// OpenRestartPanel is passed as the callback, so the restart popup follows the cloud
			// load and is not opened directly here.
			CloudSavePersistence.Instance.LoadCloud(OpenRestartPanel);
		}

		//show restart panel
		private void OpenRestartPanel()
		{
			FSM.Instance.GoToClearState(FSM.Instance.statePopUpUpdate, TransitionType.PopUp, "restart");
		}
	}
}
