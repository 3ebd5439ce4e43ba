/*
 * Tracks one tiered achievement: points earned against a list of requirement thresholds, which
 * reached tiers still wait to be claimed, and the gem reward offered for the next claim.
 * Initialize must run first, because it builds the persistence keys from the model id, wires the
 * reactive properties to the item view and loads saved state. When currentPoint reaches
 * totalPoint, RequirementLevelUp flags the tier as claimable, reports it through GameAgent and
 * advances currentRequirement, whose subscription assigns the next threshold. Claim clears the
 * flag for the tier on display and moves currentRewardCounter to the lowest tier still flagged,
 * and CheckReward then refreshes the reward and displayed total.
 */
using UnityEngine;
using I2.Loc;
using UniRx;
using Belvovia;
using Belvovia.Bonus;
using UnityEngine.SocialPlatforms;
using System;

namespace Belvovia.Achievements {
	public class Achievement : MonoBehaviour {
		
		private AchievementItemView view;
		public AchievementModel model;
		public BoolReactiveProperty 	claim = new BoolReactiveProperty (false);
		/// <summary>
		/// Starts true so CheckRequirement cannot level up before the first threshold is assigned;
		/// with totalPoint still 0, a currentPoint of 0 would otherwise pass the check.
		/// </summary>
		private bool Assigning = true;
		public BoolReactiveProperty     complete = new BoolReactiveProperty(false);
		public DoubleReactiveProperty   currentReward = new DoubleReactiveProperty ();
		private IntReactiveProperty 	currentRewardCounter = new IntReactiveProperty ();
		private IntReactiveProperty     currentRequirement = new IntReactiveProperty (0);
		public DoubleReactiveProperty 	currentPoint = new DoubleReactiveProperty ();
		public DoubleReactiveProperty 	totalPoint = new DoubleReactiveProperty ();
        public DoubleReactiveProperty 	displayTotalPoint = new DoubleReactiveProperty ();
        
        string achievementReqKey;
        string achievementCurrentPointKey;
        string achievementComplete;

        private AchievementPresenter achievePres { get {return AchievementPresenter.Instance;} }

        public void Initialize(AchievementModel model, AchievementItemView view){

			this.model = model;
			this.view = view;

			achievementComplete = "Achievement/" + model.G2U_ID + "/Complete";
			achievementReqKey = "Achievement/" + model.G2U_ID + "/RequirementKey";
			achievementCurrentPointKey = "Achievement/" + model.G2U_ID + "/CurrentPoint";

			// A UniRx ReactiveProperty emits its current value on subscribe, so the button and
			// badge match the loaded claim state straight away, and both presenters recount their
			// notifications.
			claim.TakeUntilDisable (gameObject).Subscribe (claimable => {
				view.ClaimBtn.interactable = claimable;
				view.Notification.SetActive(claimable);
				CVNotifPresenter.Instance.CheckNotif();
				achievePres.CheckNotif();
			});

            view.ClaimBtn.OnClickAsObservable().TakeUntilDisable(gameObject).Subscribe(_ => {
                Claim();
            });

            // The loaded flag is saved back under the same key.
            if (Persistence.Exists (achievementComplete)) {
				complete.Value = Utility.ObjectConversion<bool>(Persistence.LoadObject (achievementComplete));
				SaveCompleteAchievement ();
			}

			LoadAchievement ();

			// Subscribed after LoadAchievement, so the first CheckReward call sees the counter as
			// loaded.
			currentRewardCounter.TakeUntilDisable (gameObject).Subscribe (_ => {
				CheckReward ();
			});

			// A completed achievement gets none of these subscriptions, so its progress, reward
			// text and saves stop updating.
			if (!complete.Value) {
				currentReward.TakeUntilDisable (gameObject).Subscribe (reward => {
					view.RewardTxt.text = reward.ToString ();
				});

				displayTotalPoint.TakeUntilDisable (gameObject).Subscribe (total => {
					view.Progress (currentPoint.Value, total);
				});

	            complete.TakeUntilDisable(gameObject).Subscribe(_ => {
	            
					SaveCompleteAchievement ();
				});

				// This must come before the currentPoint subscription: its immediate emission
				// assigns totalPoint for the loaded tier before the first CheckRequirement.
				currentRequirement.TakeUntilDisable (gameObject).Subscribe (_ => {
					AssignRequirement ();
					SaveRequirement();
				});

				currentPoint.TakeUntilDisable (gameObject).Subscribe (curr => {
					view.Progress (curr, displayTotalPoint.Value);
					SaveCurrentPoint ();
					CheckRequirement ();
				});
			}


		}

		/// <summary>
		/// For example, with requirements {10, 50, 100} and currentRequirement 1, totalPoint
		/// becomes 50. Once the index passes the end, the achievement is marked complete, and the
		/// complete subscription saves that. Assigning stays true afterwards.
		/// </summary>
		public void AssignRequirement(){
			Assigning = true;
			if (currentRequirement.Value < model.requirements.Length) {
			    totalPoint.Value = model.requirements[currentRequirement.Value];
				Assigning = false;
				CheckRequirement ();
			} else {
				if (!complete.Value) {
					complete.Value = true;
				}
			}
		}

		/// <summary>
		/// This skips only when the achievement is complete and a claim is pending at the same
		/// time; otherwise the counter indexes both the global reward table and this model's
		/// thresholds.
		/// </summary>
		private void CheckReward (){
			if (!complete.Value || !claim.Value) {
				currentReward.Value = Database.World.achievementRewards [currentRewardCounter.Value];
				displayTotalPoint.Value = model.requirements [currentRewardCounter.Value];
			}
		}
		private void CheckRequirement(){
			
			if (!Assigning && !complete.Value && currentPoint.Value >= totalPoint.Value) {
				RequirementLevelUp ();
			}
		}

		/// <summary>
		/// If an older tier is still unclaimed, the reward display stays on it. The flag is written
		/// only when no key exists yet, so a tier that was already claimed (saved false) is not
		/// offered again. Incrementing currentRequirement triggers AssignRequirement and another
		/// check, so a large point jump cascades. For example, 120 points against {10, 50, 100}
		/// levels up three times and then completes.
		/// </summary>
		private void RequirementLevelUp(){
			string reqClaimString = "Achievement/" + model.G2U_ID + "/Requirement" + currentRequirement.Value;
			if (!claim.Value) {
				currentRewardCounter.Value = currentRequirement.Value;
			}
			if(!Persistence.Exists(reqClaimString)){
				saveRewardRequirement (reqClaimString, true);
			}
			claim.Value = true;
			if(!complete.Value){
				GameAgent.Instance.reportAchievement (model.idAchievement [currentRequirement.Value], 1,googleAchievementCallback);
				currentRequirement.Value++;

			}
			
		}
		private void googleAchievementCallback(GSCode result, string msg)
		{
		}
		/// <summary>
		/// The gem amount is credited when the gem animation lands, not here. Worked case: tiers 0
		/// and 1 are flagged and the counter is 0. The first claim clears 0, the loop finds 1, and
		/// claim stays true. The second claim clears 1, finds nothing, and the counter moves to 2
		/// with claim false.
		/// </summary>
		public void Claim(){
            achievePres.view.OpenToast();
            SoundEffect.Instance.PlaySound(achievePres.GemFX);

            string reqClaimString = "Achievement/" + model.G2U_ID + "/Requirement" + currentRewardCounter.Value;
			saveRewardRequirement (reqClaimString, false);

			view.circle[currentRewardCounter.Value].Play ("action");
			view.AnimateGem(currentReward.Value, model.G2U_ID);

            for (int i = 0; i < currentRequirement.Value; i++) {
				string reqClaim = "Achievement/" + model.G2U_ID + "/Requirement" + i;
				if (Persistence.Exists (reqClaim) && Utility.ObjectConversion<bool>(Persistence.LoadObject (reqClaim))) {
					currentRewardCounter.Value = i;
					claim.Value = true;
					return;
				}
			}

			currentRewardCounter.Value++;
			claim.Value = false;
		}

		/// <summary>
		/// Each Requirement&lt;n&gt; key holds true for a tier that was reached but not claimed,
		/// and false once it has been claimed.
		/// </summary>
		private void LoadAchievement(){

			// Load Hadiah achievement yang tersisa
			if(Persistence.Exists(achievementReqKey)){
               
                currentRequirement.Value = Utility.ObjectConversion<int>(Persistence.LoadObject (achievementReqKey));
				SaveRequirement ();
				
			}
			
			// Load Progress Requirement
			if (Persistence.Exists (achievementCurrentPointKey)) {
				currentPoint.Value = Utility.ObjectConversion<double>(Persistence.LoadObject (achievementCurrentPointKey));
				SaveCurrentPoint ();
			}

			// check player punya achievement / belum
			string reqClaimString = "Achievement/" + model.G2U_ID + "/Requirement0";
            if (currentRequirement.Value > 0) {
				// The scan runs downward, so the last flagged tier it finds, which is the lowest,
				// is the one left on the counter. Each flagged tier is reported to GameAgent
				// again, and each claimed tier gets its circle drawn as filled.
				for (int i = currentRequirement.Value;i>=0; i--) {
					reqClaimString = "Achievement/" + model.G2U_ID + "/Requirement"+i;
					if(Persistence.Exists(reqClaimString)){
						if (Utility.ObjectConversion<bool>(Persistence.LoadObject (reqClaimString))) {
							currentRewardCounter.Value = i;
							claim.Value = true;
							GameAgent.Instance.reportAchievement (model.idAchievement [i],1, googleAchievementCallback);
							saveRewardRequirement (reqClaimString,claim.Value);
						} else {
							view.circle[i].Play ("action");
							view.fillCircle [i].SetActive (true);
						}
					}
				}
				
			} else {
				if (Persistence.Exists (reqClaimString) && Utility.ObjectConversion<bool>(Persistence.LoadObject (reqClaimString))) {
					currentRewardCounter.Value = 0;
					claim.Value = true;
					saveRewardRequirement (reqClaimString,claim.Value);
				}
			}
			// With nothing to claim, the reward shown is the one for the next tier still to be
			// reached.
			if (!claim.Value && !complete.Value) {
				currentRewardCounter.Value = currentRequirement.Value;
			}
        }

		/// <summary>
		/// The stored bool marks the tier as claimable (true) or already claimed (false).
		/// </summary>
		private void saveRewardRequirement(string rewardReq, bool Claim){
             Persistence.SaveToString (Claim, rewardReq);
        }

        private void SaveCurrentPoint() {
            Persistence.SaveToString (currentPoint.Value, achievementCurrentPointKey);
        }

        private void SaveCompleteAchievement() {
            Persistence.SaveToString (complete.Value, achievementComplete);
        }

        private void SaveRequirement() {
            Persistence.SaveToString (currentRequirement.Value, achievementReqKey);
        }

  	}
}
