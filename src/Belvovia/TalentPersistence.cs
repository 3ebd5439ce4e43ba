/*
 * Tracks which talents are opened. InitStart creates the model list and loads every database
 * talent whose key exists in persistence, opening the first database talent when no ID was
 * recorded. SaveOpenedTalent records a talent in both lists and writes its key; outside loading it
 * also reports analytics, flags the encyclopedia entry, adds an achievement point and sets
 * starPoint.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UniRx;
using System.Linq;
using GameAnalyticsSDK;
using Belvovia.Achievements;
using I2.Loc;
using ES2Save;

namespace Belvovia
{
	public class TalentPersistence : MonoBehaviour, InitializerStart
	{
        public List <TalentsModel> savedOpenedTalent;
		public List <string> OpenedTalentId;
		public double starPoint;

		string openedTalent = "talent/openedTalent/";

		private static TalentPersistence instance;
		public static List<TalentsModel> SavedOpenedTalent { get { return Instance.savedOpenedTalent; } }
		public static TalentPersistence Instance {
			get {
				if (!instance) {
					instance = FindObjectOfType <TalentPersistence>();
				}
				return instance;
			}
		}

		TalentTablePresenter talentTablePresenter {get { return TalentTablePresenter.Instance; }}

		public void InitStart(Action callback){
			savedOpenedTalent = new List <TalentsModel>();
			LoadOpenedTalent();

			if (callback != null) {
				callback();
			}
		}

		public void SaveOpenedTalent(TalentsModel model,bool load = true){
			// The Contains check on the model list keeps a talent from being added or saved twice.
			if (!savedOpenedTalent.Contains (model)) {
				savedOpenedTalent.Add (model);
				OpenedTalentId.Add (model.G2U_ID);

				Persistence.SaveToString (true,openedTalent+model.G2U_ID);

				if (!load) {
                    GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "TALENT", LocalizationManager.GetTermTranslation("Talent Class/" + model.G2U_ID));

                    // Array.Find returns null when no cast entry has this ID, so ChangeNotif needs
                    // a matching entry.
                    Array.Find(EncyclopediaPanelPresenter.Instance.castList.ToArray(), w => w.id == model.G2U_ID)
                        .ChangeNotif(1);
                    AchievementPresenter.Instance.AddPoint(AchievementTypes.NEW_TALENT, 1);
                    // Assigns rather than adds, so starPoint holds only the latest talent's
                    // reward.
                    starPoint = model.starReward;
                }
            }
		}

		public void LoadOpenedTalent(){
			for (int i = 0; i < Database.Talents.Count; i++) {
				if (Persistence.Exists (openedTalent+Database.Talents[i].G2U_ID)) {
					// load defaults to true here, so loaded talents skip the analytics and reward
					// steps.
					SaveOpenedTalent (Database.Talents[i]);
				}
			}
			var haveOpenLevelId = OpenedTalentId.Any();
			if (haveOpenLevelId == false)
			{
				SaveOpenedTalent (Database.Talents[0]);
			}
		}
	}

}
