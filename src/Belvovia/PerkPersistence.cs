/*
 * Turns saved progress into the active perk list. InitAwake reads boosters under "research/",
 * trophies under "trophy/" and bought special-tap store items, and scales the stored amounts by
 * saved counts. Initialize then merges those lists and savedLevelUpPerks into savedPerk, registers
 * booster and trophy perks with Prize, unlocks trophies and makes shows, talents and player stats
 * recompute. The InitAwake lists must be filled before Initialize reads them, and InitStart passes
 * each entry in savedPerk at that moment to Prize.CheckPerk.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Belvovia
{
	public class PerkPersistence : MonoBehaviour, InitializerAwake, InitializerStart
	{
		
		public List<TrophyModel> savedTrophy = new List<TrophyModel>();
		public List<BoosterModel> savedBooster = new List<BoosterModel>();
		public List<StoreModel> savedStore = new List<StoreModel>();
		public List<PerkModel> savedPerk = new List<PerkModel>();
		public List<PerkModel> savedLevelUpPerks = new List<PerkModel>();
		private string SecretItemKeys = "SecretItem/";
		
		private static PerkPersistence instance;

		public static List<TrophyModel> SavedTrophy { get { return Instance.savedTrophy; } }
		public static List<StoreModel> SavedStore { get { return Instance.savedStore; } }
		public static List<PerkModel> SavedPerk { get { return Instance.savedPerk; } }
		public static List<PerkModel> SavedLevelUpPerk { get { return Instance.savedLevelUpPerks; } }

	    public void InitAwake(System.Action callback)
		{

			savedBooster = new List<BoosterModel>();

			for (int i = 0; i < Database.Booster.Count; i++) 
			{

				if (Persistence.Exists ("research/" + Database.Booster [i].G2U_ID)) {
				
					savedBooster.Add (new BoosterModel (Database.Booster [i].G2U_ID, Database.Booster [i].rarity, Database.Booster [i].Boosters, Database.Booster [i].boosterTarget, Database.Booster[i].talent, Database.Booster[i].boosterTeam));
				
					// The amounts are copied into a fresh array, so the scaling below changes only
					// this copy and not the Database booster's array.
					savedBooster.Last ().boostersAmount = new double[Database.Booster [i].boostersAmount.Length];

					for (int j = 0; j < Database.Booster [i].boostersAmount.Length; j++) {



						savedBooster.Last ().boostersAmount [j] = Database.Booster [i].boostersAmount [j];
					
					}

					savedBooster.Last ().count = Utility.ObjectConversion<int> (Persistence.LoadObject("research/" + Database.Booster[i].G2U_ID));

					// Each count beyond the first adds the amount's excess over 1. A stored 1.5
					// with count 3 gives 1.5 + 0.5 + 0.5 = 2.5, and a count of 0 or 1 leaves the
					// stored value.
					for (int j = 0; j < savedBooster.Last ().boostersAmount.Length; j++) {

						double temp = Database.Booster [i].boostersAmount [j] - 1;

						for (int k = 1; k < savedBooster.Last ().count; k++) {
						
							savedBooster.Last ().boostersAmount [j] += temp;
						
						}
					
					}

				}

			}

			savedTrophy = new List<TrophyModel> ();
			for (int i = 0; i < Database.Trophies.Count; i++) {
				if (Persistence.Exists ("trophy/" + Database.Trophies [i].G2U_ID)) {
					savedTrophy.Add (new TrophyModel (Database.Trophies [i].perkType, Database.Trophies [i].perkAmount, Database.Trophies [i].G2U_ID, Database.Trophies[i].teamID, false));
					savedTrophy.Last ().count = Utility.ObjectConversion<int> (Persistence.LoadObject ("trophy/" + Database.Trophies [i].G2U_ID));

					// holder starts with the base amount and gains one entry per count beyond the
					// first. The step grows to perkAddition times (j / countMilestone + 1) at each
					// milestone, and the first step also subtracts 1. With perkAmount 2,
					// perkAddition 0.5, countMilestone 2 and count 4, holder is 2, 1.5, 2.5, 3.5,
					// and perkAmount becomes their sum, 9.5. A count of 1 or less leaves 2.
					double temp = Database.Trophies [i].perkAddition;
					List<double> holder = new List<double>();
					holder.Add (Database.Trophies [i].perkAmount);
					savedTrophy.Last ().perkAmount = 0;
					for (int j = 1; j < savedTrophy.Last ().count; j++) {
						if (j % Database.Trophies [i].countMilestone == 0)
							temp = Database.Trophies [i].perkAddition * ((j / Database.Trophies [i].countMilestone) + 1);
						double temp2 = 0;
						if (j == 1) {
							temp2 = holder.Last () - 1 + temp;
						} else {
							temp2 = holder.Last () + temp;
						}
						holder.Add (temp2);
					}

					for (int j = 0; j < holder.Count; j++) {
						savedTrophy.Last ().perkAmount += holder [j];
					}
				}
			}
			TrophyTablePresenter.Instance.trophy.TrophyTempLoad ();

			savedStore = new List<StoreModel>();

			int index = 0;
			// The saved value is an end index. Store entries from index 4 up to one below it count
			// as bought, so 6 adds entries 4 and 5, and any value of 4 or less adds none.
			if (Persistence.Exists ("store/specialTap")) {
				index = Utility.ObjectConversion<int> (Persistence.LoadObject ("store/specialTap"));
			}

			if (index > 0) {
				for (int i = 4; i < index; i++) {
					savedStore.Add (Database.Store [i]);
				}
			}

	        if (callback != null) callback();
		}

	    public void InitStart(System.Action callback)
	    {
	        foreach (PerkModel model in savedPerk)
	        {
	            Prize.Instance.CheckPerk(model);
	        }

	        if (callback != null) callback();
	    }
		
		public void Initialize(System.Action callback = null)
		{

			// Clearing first empties the old list object for any holder of a reference to it, and
			// then a fresh list replaces it.
			savedPerk.Clear ();
			savedPerk = new List<PerkModel> ();

			if (savedBooster.Count > 0) {
			
				for (int i = 0; i < savedBooster.Count; i++) {
				
					for (int j = 0; j < savedBooster [i].Boosters.Length; j++) {

						PerkModel perkTemp = new PerkModel (savedBooster [i].Boosters [j], savedBooster [i].boostersAmount [j], new string[]{ savedBooster[i].boosterTarget[j]});

						if (savedPerk.Count > 0) {
							// Boosters with the same type and first target fold into one entry by
							// adding the excess over 1, so 1.5 and 1.3 become 1.8. CheckPerk below
							// still receives the unmerged perkTemp.
							int index = System.Array.FindIndex (savedPerk.ToArray(), w => w.type == perkTemp.type && w.targetID[0] == perkTemp.targetID[0]);

							if (index != -1) {
								savedPerk [index].amount += perkTemp.amount - 1;
							} else {
								savedPerk.Add (perkTemp);
							}

						} else {
							
							savedPerk.Add (perkTemp);
						}

						Prize.Instance.CheckPerk (perkTemp);
					}
				
				}

			}

			if (savedLevelUpPerks.Count > 0) {

				for (int i = 0; i < savedLevelUpPerks.Count; i++) {
					// Level-up perks match on type alone, regardless of target, and fold in the
					// same way.
					int index = System.Array.FindIndex (savedPerk.ToArray(), w => w.type == savedLevelUpPerks [i].type);

					if (index != -1) {
						savedPerk [index].amount += savedLevelUpPerks [i].amount - 1;
					} else {
						PerkModel temp = new PerkModel (savedLevelUpPerks [i].type, savedLevelUpPerks [i].amount, savedLevelUpPerks[i].targetID);
						savedPerk.Add (temp);
					}
				}
			
			}

			if (savedStore.Count > 0) {

				for (int i = 0; i < savedStore.Count; i++) {

					// Each special-tap item adds its own FINGER_OF_GOLD perk, with the item number
					// as amount and the store chance, and is never merged.
					if (savedStore [i].storeType == StoreTypes.SPECIAL_TAP_1 || savedStore [i].storeType == StoreTypes.SPECIAL_TAP_2 || savedStore[i].storeType ==  StoreTypes.SPECIAL_TAP_3) {

						PerkModel temp = new PerkModel (PerkType.FINGER_OF_GOLD, savedStore[i].itemNumber, new string[]{string.Empty});
						savedPerk.Add (temp);
						savedPerk.Last ().chance = savedStore [i].chance;

					}
					
				}
			}
			
			SelectStudioPresenter.Instance.CheckFingerofGold ();

			TrophyPresenter.Instance.InitializeDisplayTrophy ();
			if (savedTrophy.Count > 0) {

				for (int i = 0; i < savedTrophy.Count; i++) {

					// Trophy perks are appended without merging. UnlockTrophy receives the
					// trophy's position in Database.Trophies.
					PerkModel perkTemp = new PerkModel (savedTrophy [i].perkType, savedTrophy [i].perkAmount, new string[]{string.Empty});
					savedPerk.Add (perkTemp);
					int index = System.Array.FindIndex (Database.Trophies.ToArray (), w => w.G2U_ID == savedTrophy [i].G2U_ID);
					TrophyPresenter.Instance.UnlockTrophy (index);
					Prize.Instance.CheckPerk (perkTemp);
				
				}
			
			}

			// These recalculations run only after every perk source has been added to savedPerk.
			for (int i = 0; i < TVShowTablePresenter.Instance.shows.Count; i++) {
				TVShowTablePresenter.Instance.shows [i].LoadPerk ();
			}
			
			for (int i = 0; i < TalentTablePresenter.Instance.talents.Count; i++) {
				TalentTablePresenter.Instance.talents[i].loadPerk ();
			}
			PlayerPersistence.Instance.CalculateTapEffect ();
			TrophyTablePresenter.Instance.CalculateIncomeGoldenTicket ();

	        if (callback != null) callback();
		}

		public static PerkPersistence Instance
		{
			get
			{
				if(!instance)
				{
					instance = FindObjectOfType<PerkPersistence>();
				}
				
				return instance;
			}
		}
	}
}
