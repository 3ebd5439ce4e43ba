/*
 * Keeps unlock flags for studios, director features and talent slots, saving each under a string
 * key through Persistence and reading some back. InitStart loads the academy flag and builds a 3×3
 * slot grid whose first column starts unlocked, then fills other cells from saved keys. Unlock is
 * called when something unlocks: it picks an icon, may tint the shadow sprites and records an ID
 * key, then sets and saves the flag matching the type string, opens a genre or raises the talent
 * cap for academy slots. The static properties give other code access through the singleton.
 */
using System;
using System.Linq;
using UnityEngine;
using ES2Save;
using Belvovia.Achievements;
using Belvovia.Bonus;

namespace Belvovia
{
	public class UnlockPersistence : MonoBehaviour, InitializerStart {

        public bool studio2, studio3, cast2, cast3, trophy, store, tvShow, Academy, Research;
		/// <summary>
		/// Indexed [row, slot]; Unlock sets a whole slot column at once and saves one key per
		/// column.
		/// </summary>
		bool[,] unlockSlot;

		private string unlockStudio2Key = "studio/unlockStudio2";
		private string unlockStudio3Key = "studio/unlockStudio3";
		private string unlockStudio2KeyPerm = "studio/unlockStudio2permanent";
		private string unlockStudio3KeyPerm = "studio/unlockStudio3permanent";
		private string unlockTrophyKey = "director/unlockTrophy";
		private string unlockStoreKey = "director/unlockStore";
		private string unlockTVShowKey = "director/unlockTV Show";
		private string unlockAcademyKey = "director/unlockAcademy";
		private string unlockResearchKey = "director/unlockResearch";
		private string unlockSlotKey = "cast/slot";
		private string maxTalentKey = "player/maxTalent";

		private CloudSavePersistence cloudSave;
		public Bundle bundle;
		private static UnlockPersistence instance;

		/// <summary>
		/// The Studio2, Trophy, Store and TVShow setters save at once, while Cast2 and Cast3 change
		/// only the field; the lowercase instance is filled by the Instance call before it.
		/// </summary>
		public static bool Studio2 { get { return Instance.studio2; } set { Instance.studio2 = value; instance.SaveStudio2 (); } }
        public static bool Cast2 { get { return Instance.cast2; } set { Instance.cast2 = value; } }
        public static bool Cast3 { get { return Instance.cast3; } set { Instance.cast3 = value; } }
        public static bool Trophy { get { return Instance.trophy; } set { Instance.trophy = value; instance.SaveTrophy (); } }
        public static bool Store { get { return Instance.store; } set { Instance.store = value; instance.SaveStore (); } }
        public static bool TVShow { get { return Instance.tvShow; } set { Instance.tvShow = value; instance.SaveTVShow (); } }
        public static bool[,] UnlockSlot { get { return Instance.unlockSlot; } }
        
        public static UnlockPersistence Instance {
			get {
				if (!instance) {
					instance = FindObjectOfType <UnlockPersistence>();
				}
				return instance;
			}
		}


        public void SaveStudio2 () {
			// The same value goes to both the permanent and the plain key.
			Persistence.SaveToString<bool>(studio2, unlockStudio2KeyPerm);
			Persistence.SaveToString<bool>(studio2, unlockStudio2Key);
		}

		public void SaveStudio3 () {
			Persistence.SaveToString<bool>(studio3, unlockStudio3KeyPerm);
			Persistence.SaveToString<bool>(studio3, unlockStudio3Key);
		}

		public void SaveTrophy () {
			Persistence.SaveToString<bool>(trophy, unlockTrophyKey);
		}

		public void SaveResearch () {
			Persistence.SaveToString<bool>(Research, unlockResearchKey);
		}

		public void SaveAcademy () {
			Persistence.SaveToString<bool>(Academy, unlockAcademyKey);
		}

		public void SaveStore () {
			Persistence.SaveToString<bool>(store, unlockStoreKey);
		}
		
		public void SaveTVShow () {
			Persistence.SaveToString<bool>(tvShow, unlockTVShowKey);
		}

		/// <summary>
		/// Each Load method reads only while its flag is false, so a flag already true is never
		/// overwritten by a saved false.
		/// </summary>
		public void LoadTrophy () {
			if (trophy == false) { if (Persistence.Exists(unlockTrophyKey)) { trophy = Persistence.LoadObject(unlockTrophyKey).ObjectConversion<bool>(); } else { trophy = false; } }
		}

		public void LoadResearch () {
			if (Research == false) { if (Persistence.Exists(unlockResearchKey)) { Research = Persistence.LoadObject(unlockResearchKey).ObjectConversion<bool>(); } else { Research = false; } }
		}

		public void LoadStore () {
            if (store == false) { if (Persistence.Exists(unlockStoreKey)) { store = Persistence.LoadObject(unlockStoreKey).ObjectConversion<bool>(); } else { store = false; } }
		}

		public void LoadTVShow () {
            if (tvShow == false) { if (Persistence.Exists(unlockTVShowKey)) { tvShow = Persistence.LoadObject(unlockTVShowKey).ObjectConversion<bool>(); } else { tvShow = false; } }
		}

		public void LoadAcademy () {
            if (Academy == false) { if (Persistence.Exists(unlockAcademyKey)) { Academy = Persistence.LoadObject(unlockAcademyKey).ObjectConversion<bool>(); } else { Academy = false; } }
		}

		public void InitStart (Action callback)
		{
			cloudSave = CloudSavePersistence.Instance;

			LoadAcademy ();
			//making sure that slot 1 is active at the beginning
			unlockSlot = new bool[,] { { true, false, false }, { true, false, false }, { true, false, false } };
			// Every row reads the same per-column key, e.g. k 1 gives cast/slot01, so a saved
			// column applies to all three rows; cells already true are skipped.
			for (int j=0;j<3;j++){
				for(int k=0;k<3;k++){
					if (unlockSlot[j,k]==false && Persistence.Exists(unlockSlotKey+"0"+k.ToString())){
						unlockSlot[j,k] = (Persistence.LoadObject(unlockSlotKey+"0"+k.ToString())).ObjectConversion<bool>();
					}
				}
			}
			if (callback != null) {
				callback();
			}
		}

		public GameObject[] shadow;

		public void Unlock (string type, string ID, UnlockTypes UnlockType)
		{
			string icon = string.Empty;
			// The icon, tint and ID key are handled only for a non-empty ID.
			if (ID != string.Empty) {
				// Case-insensitive substring tests run in order and the first match wins, e.g.
				// "Golden Slot" gets the slot icon because slot is tested before golden.
				if (type.ToLower ().Contains ("gem")) {
					icon = "Icon/Director/dir_05";
				} else if (type.ToLower ().Contains ("slot")) {
					icon = "Icon/Director/dir_03";
				} else if (type.ToLower ().Contains ("golden")) {
					icon = "Icon/Director/dir_14";
				} else if (type.ToLower ().Contains ("show")) {
					icon = "Icon/Director/dir_01";
				} else if (type.ToLower ().Contains ("academy")) {
					icon = "Icon/Director/dir_00";
				} else if (type.ToLower ().Contains ("trophy")) {
					icon = "Icon/Director/dir_09";
				} else if (type.ToLower ().Contains ("store")) {
					icon = "Icon/Director/dir_02";
				} else {
					icon = "Icon/Director/" + ID;
				}

				// Tints every shadow sprite red for carpet unlocks and grey-brown for star
				// unlocks.
				if (type.ToLower ().Contains ("carpet")) {
					for (int i = 0; i < shadow.Length; i++) {
						shadow [i].GetComponent<SpriteRenderer> ().color = new Color32 (189, 45, 45, 255);
					}
				} else if (type.ToLower ().Contains ("star")) {
					for (int i = 0; i < shadow.Length; i++) {
						shadow [i].GetComponent<SpriteRenderer> ().color = new Color32 (131, 114, 97, 255);
					}
				}

				string unlocked = "director/unlock" + ID;
				// Written once; an existing key keeps its stored value.
				if (!Persistence.Exists (unlocked)) {
					Persistence.SaveToString<string> (ID, unlocked);
				}
			}

			// Any UnlockType other than NONE repeats the ID-key write, also when ID is empty; the
			// Exists check turns a second write into a no-op.
			if (UnlockType != UnlockTypes.NONE) {
				string unlocked = "director/unlock" + ID;
				if (!Persistence.Exists (unlocked)) {
					Persistence.SaveToString<string> (ID, unlocked);
				}
			}

			// Type names here match exactly and case-sensitively; each branch acts only on the
			// first unlock, so repeats neither save again nor rerun side effects such as the bonus
			// car.
			if (type == "Academy") {
				if (Academy == false) {
					Academy = true;
					SaveAcademy ();

				}
			} else if (type == "Research") {
				if (Research == false) {
					Research = true;
					SaveResearch ();
				}
			} else if (type == "Store") {
				if (store == false) {
                    BonusPresenter.Instance.appearCarDelay();
					store = true;
					SaveStore ();
				}
			} else if (type == "Trophy House") {
				if (trophy == false) {
					trophy = true;
					SaveTrophy ();
				}
			} else if (type == "TV Show") {
				if (tvShow == false) {
					tvShow = true;
					SaveTVShow ();
				}
			} else if (type == "Studio 2") {
				if (studio2 == false) {
					studio2 = true;
					SelectStudioPresenter.Instance.OpenStudio2 ();
					SaveStudio2 ();
				}
			} else if (type == "Studio 3") {
				if (studio3 == false) {
					studio3 = true;
					SelectStudioPresenter.Instance.OpenStudio3 ();
					SaveStudio3 ();
				}

			} else if (type == "Talent Slot 2") {
				// Column 1 opens in all three rows together; row 0 stands for the column both in
				// this check and in the saved key cast/slot01.
				if (unlockSlot [0, 1] == false) {
					for (int i = 0; i < 3; i++) {
						unlockSlot [i, 1] = true;
					}
                    SelectStudioPresenter.Instance.view.WriteFeature();
					Persistence.SaveToString<bool>(unlockSlot[0,1],unlockSlotKey+"01");
				}
			} else if (type == "Talent Slot 3") {
				if (unlockSlot [0, 2] == false) {
					for (int i = 0; i < 3; i++) {
						unlockSlot [i, 2] = true;
					}
                    SelectStudioPresenter.Instance.view.WriteFeature();
					Persistence.SaveToString<bool>(unlockSlot[0,2],unlockSlotKey+"02");
				}
			} else if (type.Contains ("Genre")) {
				// Opens only the first genre whose name appears in type and has no saved key, then
				// stops.
				for (int i = 0; i < Database.Genre.Count; i++) {
					if (type.Contains (Database.Genre [i].genreName) && !Persistence.Exists ("genre/" + Database.Genre [i].G2U_ID)) {
						GenrePersistence.SavedOpenedGenre.Add (Database.Genre[i]);
                        SelectGenrePresenter.Instance.UnlockNewGenre(Database.Genre[i]);
						Persistence.SaveToString<string>(Database.Genre[i].G2U_ID, "genre/" + Database.Genre [i].G2U_ID);
						break;
					}
				}
			}
			// Checked apart from the chain above, so it runs for any type containing "Academy
			// Slot".
			if (type.Contains("Academy Slot")){
				// The DirectorLevel entry whose unlocks equals type supplies the new cap;
				// Array.Find gives null when no entry matches.
				int maxSlot = (int)Array.Find(Database.DirectorLevel.ToArray(), w => w.unlocks == type).amount;

                if (Persistence.Exists(maxTalentKey))
                {
                    int max = Persistence.LoadObject(maxTalentKey).ObjectConversion<int>();
                    // The saved cap never drops: a saved 6 with an entry amount of 4 keeps 6.
                    if (max > maxSlot)
                        maxSlot = max;
                }
				Persistence.SaveToString<int>(maxSlot,maxTalentKey);
				int previousSlot = PlayerPersistence.Instance.maxTalent;

				PlayerPersistence.Instance.maxTalent = maxSlot;
				
				var presenter = TalentTablePresenter.Instance;
				// Acts only when the table holds no more entries than the old cap; Last needs a
				// non-empty list, and a hired last talent gets a new empty slot while otherwise
				// the view unlocks one.
				if (presenter.talents.Count <= previousSlot) {
					if (presenter.talents.Last ().status.Value == TalentStatus.HIRED)
						presenter.AddEmptySlot ();
					else
						presenter.view.UnlockSlot ();
				}
			}
			
			
		}
        
	}

}
