/*
 * Runs the evolution result pop-up as an FSM state for the Talent passed as custom data. OnEnter
 * wires the skip, Okay and share buttons, opens the view, builds this talent's rollback keys and
 * copies the current star points into a temp key. Every exit from the state runs Claim, which
 * clears the talent's rollbackMoney, awards and zeroes any pending star points, deletes the temp
 * key and saves the talent's model id and three stats under the rollback keys. Ok plays the claim
 * sound and pops the state, which leads into that exit.
 */
using UnityEngine;
using UniRx;
using Syralia.FSM;
using System;
using Belvovia.Bonus;
using Newtonsoft.Json;

namespace Belvovia.PopUp
{
	public class EvolvePresenter : PopUpLargePresenter, InitializerAwake
	{
		public EvolveView view;
		public AudioClip evolveClaim;
		public AudioClip ButtonClick;
		private Talent talent;
		private string tempStar = "temp/star";

		private string rollbackModelIdKey, rollbackModelPhyKey, rollbackModelChaKey, rollbackModelActKey;
		public EvolveTutorialPresenter evoTutor;

		private static EvolvePresenter instance;
		public static EvolvePresenter Instance
		{
			get
			{
				if (!instance)
				{
					instance = FindObjectOfType<EvolvePresenter>();
				}

				return instance;
			}
		}

		public void InitAwake(System.Action callback)
		{
			//Initialize pop up menu
			view.Initialize();
			if (callback != null) callback();
		}

		public override void OnEnter(IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
		{
			base.OnEnter(previous, customData, cause, type);

			//Pop up skip
			view.skipBtn.OnClickAsObservable().Subscribe(_ =>
			{
				view.skip();
				view.skipBtn.gameObject.SetActive(false);
				return;
			}).AddTo(disposables);
			//End
			defaultThings.OpenEvolve();
			view.Open(customData as Talent);
			talent = customData as Talent;

			// Keys are per talent id; a talent with id 7 gets "talent/7/rollbackid" and so on.
			rollbackModelIdKey = "talent/" + talent.id + "/rollbackid";
			rollbackModelPhyKey = "talent/" + talent.id + "/rollbackphy";
			rollbackModelChaKey = "talent/" + talent.id + "/rollbackcha";
			rollbackModelActKey = "talent/" + talent.id + "/rollbackact";

			Persistence.SaveToString(TalentPersistence.Instance.starPoint, tempStar);

			view.okBtn.OnClickAsObservable().Subscribe(_ =>
			{
				Ok();
				return;
			}).AddTo(disposables);

			view.shareBtn.OnClickAsObservable().Subscribe(_ =>
			{
				Share();
				return;
			}).AddTo(disposables);
		}

		public override void OnExit(TransitionCause cause, TransitionType type)
		{
			base.OnExit(cause, type);
			if (disposables.Count > 0) disposables.Clear();
			view.Close();
			// Claim runs on every exit, whether from Ok or from another transition.
			Claim();
		}

		void Claim()
		{
			talent.rollbackMoney.Value = 0;

			// Only a positive balance is awarded, and it is zeroed afterwards so the same stars
			// are not given on the next exit.
			if (TalentPersistence.Instance.starPoint > 0)
			{
				BonusPresenter.Instance.AppearBonusStar(TalentPersistence.Instance.starPoint, ItemTypes.TALENT, "DISCOVER_TALENT", view.okBtn.transform.position);
				TalentPersistence.Instance.starPoint = 0;
			}
			Persistence.Delete(tempStar);

			saveRollbackModel();
		}

		void Ok()
		{
			SoundEffect.Instance.PlaySound(evolveClaim);
			FSM.Instance.PopState(TransitionType.PopUp);
		}

		void saveRollbackModel()
		{
			Persistence.SaveToString(talent.model.G2U_ID, rollbackModelIdKey);
			Persistence.SaveToString(talent.physical.Value, rollbackModelPhyKey);
			Persistence.SaveToString(talent.charisma.Value, rollbackModelChaKey);
			Persistence.SaveToString(talent.acting.Value, rollbackModelActKey);
		}

		void Share()
		{
			SoundEffect.Instance.PlaySound(ButtonClick);
		}

		void Rollback()
		{
			// Gem price and rollback mode both come from tier minus one: a tier-1 talent uses
			// price entry 0 and calls Rollback(true), while higher tiers call Rollback(false).
			PlayerPersistence.Instance.UseCost(CostType.GEM, Database.TalentRollback[talent.tier.Value - 1].gemPrice, ItemTypes.TALENT, "ROLLBACK");
			if (talent.tier.Value - 1 == 0)
			{
				talent.Rollback(true);
			}
			else
			{
				talent.Rollback(false);
			}
			FSM.Instance.PopState(TransitionType.PopUp);
		}
	}
}
