/*
 * FSM state for one talent's profile screen. On a building transition, OnEnter takes the talent
 * from customData, opens and fills the view, and adds reactive subscriptions to a disposable bag.
 * These subscriptions link rebirth interactivity to level ≥ 1000, open the rebirth popup on click,
 * pop the state on back, and write name edits back to the talent. OnExit closes the view and
 * clears the bag so the next entry does not stack old subscriptions. OnEnable and OnDisable create
 * and dispose the bag.
 */
using System;
using System.Linq;
using DG.Tweening;
using Newtonsoft.Json.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Bedivere.FSM;

namespace Belvovia
{
	public class TalentProfilePresenter : MonoBehaviour, IBFSMState, InitializerStart
	{

		private FSM FSM { get { return FSM.Instance; } }
		public TalentProfileView view;

		private Talent talent;
		private UniRx.CompositeDisposable disposables;

		public AudioClip ButtonClick;

		private static TalentProfilePresenter instance;
		public static TalentProfilePresenter Instance
		{
			get
			{
				if (!instance)
					instance = FindObjectOfType<TalentProfilePresenter>();
				return instance;
			}
		}

		public void InitStart(Action callback)
		{
			this.view.Initialize();

			if (callback != null)
			{
				callback();
			}    
		}

		#region Initialize
		private void OnEnable()
		{
			this.disposables = new UniRx.CompositeDisposable();
		}
		private void OnDisable()
		{
			if (!this.disposables.IsDisposed)
			{
				this.disposables.Dispose();
			}
		}
		#endregion
		#region Functions
		public void OnEnter(IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
		{
			if (type == TransitionType.Building)
			{
				// When customData is null, the talent from the previous entry is kept.
				if (customData != null)
					this.talent = customData as Talent;

				view.Open();

				view.ChangeTalent(talent);

				this.talent.level.Select(level =>
				{
					return level >= 1000;
				}).Subscribe(isEnough =>
				{
					view.rebirthBtn.interactable = isEnough;
				}).AddTo(this.disposables);

				view.rebirthBtn.OnClickAsObservable().Subscribe(_ =>
				{
					Rebirth();
				}).AddTo(this.disposables);

				// Both buttons and the star reward start hidden. Rebirth and the reward come back
				// only for a hired talent with no studio and a tier above 0.
				view.disbandBtn.gameObject.SetActive(false);
				view.rebirthBtn.gameObject.SetActive(false);
				view.starRewardTxt.transform.parent.gameObject.SetActive(false);




				
				if (this.talent.status.Value == TalentStatus.HIRED)
				{
					
					if (this.talent.studio.Value == null)
					{
						if (this.talent.tier.Value > 0)
						{
							view.rebirthBtn.gameObject.SetActive(true);
							view.starRewardTxt.transform.parent.gameObject.SetActive(true);
						}
					}
				}

				view.previousBtn.OnClickAsObservable().Subscribe(_ =>
				{
					FSM.PopState(TransitionType.Building);
					SoundEffect.Instance.PlaySound(ButtonClick);
				}).AddTo(this.disposables);

				// A single space or empty text restores the stored name in the field; any other
				// text becomes the talent's name.
				view.nameInput.OnEndEditAsObservable().Subscribe(name =>
				{
					if (name.Substring(0) == " ")
					{
						view.nameInput.text = talent.name.Value;
					}
					else if (name == string.Empty)
					{
						view.nameInput.text = talent.name.Value;
					}
					else
					{
						this.talent.name.Value = name;
					}

				}).AddTo(this.disposables);


			}

		}

		public void OnExit(TransitionCause cause, TransitionType type)
		{
			if (type == TransitionType.Building)
			{
				this.view.Close();

				// Clear disposes the current subscriptions but leaves the bag usable for the next
				// OnEnter, unlike Dispose in OnDisable.
				if (disposables.Count > 0)
				{
					disposables.Clear();
				}

			}

		}

		public void Disband()
		{
			this.FSM.PushState(this.FSM.statePopUpDisband, TransitionType.PopUp, this.talent);

		}

		public void Rebirth()
		{
			this.FSM.PushState(this.FSM.statePopUpRebirth, TransitionType.PopUp, this.talent);	
		}
		#endregion
	}
}
