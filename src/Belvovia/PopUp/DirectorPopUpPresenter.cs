/*
 * Shows the director level-up pop-up and grants what that level unlocks once the pop-up is closed.
 * Open(index) reads the level from Database.DirectorLevel. It does nothing while canOpen is false
 * or when Persistence already holds a director unlock key for that level. Otherwise it stores the
 * unlock name and reward amount under temp keys, fills the view's level strip and title, wires the
 * skip and Okay buttons, and opens the view. Close() deletes those temp keys, applies the perks,
 * unlock, progression triggers, decor pop-up and currency and star rewards for the level kept in
 * unlock, then closes the view and drops the button subscriptions. InitAwake must run first,
 * because it creates the disposable that Open adds to and Close clears.
 */
using UnityEngine;
using UniRx;
using Belvovia.Bonus;
using MovementEffects;

namespace Belvovia.PopUp
{
	public class DirectorPopUpPresenter : MonoBehaviour, InitializerAwake
	{
		public DecorationTutorialPresenter decorPres;
		public DirectorPopUpView view;
		private CompositeDisposable disposable;
		/// <summary>
		/// Level chosen by the last Open that passed its checks; Close reads every reward from it,
		/// so Close relies on such an Open having run.
		/// </summary>
		private DirectorLevelModel unlock;
		public bool isOpen, canOpen = true;

		private static DirectorPopUpPresenter instance;
		/// <summary>
		/// Temp keys that hold the pending unlock and reward while the pop-up is showing; Close
		/// deletes all four whichever reward type was stored.
		/// </summary>
		private string tempUnlock = "temp/unlock";
		private string tempCoin = "temp/coin";
		private string tempGem = "temp/gem";
		private string tempTicket = "temp/ticket";

		public string tutorialDecorKey = "tutorial/decoration";

		/// <summary>
		/// Finds the scene instance on first use and caches it; while none exists, each access
		/// searches again.
		/// </summary>
		public static DirectorPopUpPresenter Instance
		{
			get
			{
				if (!instance)
				{
					instance = FindObjectOfType<DirectorPopUpPresenter>();
				}

				return instance;
			}
		}

		private BonusPresenter bonus
		{
			get
			{
				return BonusPresenter.Instance;
			}
		}

		//Setting variable awal
		public void InitAwake(System.Action callback)
		{
			disposable = new CompositeDisposable();
			view.Initialize();

			if (callback != null) callback();
		}

		//Setting Pop Up Level Up dalam 1 kali trigger
		public void Open(int index)
		{
			DirectorLevelModel model = Database.DirectorLevel[index];
			//Memasukan nilai reward bila memang ada
			bool tutor = false;
			// Both the level's G2U_ID and its unlock name are checked as "director/unlock" keys;
			// if either exists, no data is stored and no view opens.
			if (canOpen &&
				!Persistence.Exists("director/unlock" + model.G2U_ID) &&
				!Persistence.Exists("director/unlock" + model.unlocks))
			{
				unlock = model;
				// save temporar data unlock director
				if (model.UnlockType == UnlockTypes.DECOR || model.UnlockType == UnlockTypes.NONE)
				{
					Persistence.SaveToString(model.unlocks, tempUnlock);

					//tutorial decor
					if (model.UnlockType == UnlockTypes.DECOR && !Persistence.Exists(tutorialDecorKey))
					{
						tutor = true;
					}
				}

				// save temporar data reward
				if (model.RewardType != RewardTypes.NONE)
				{
					if (model.RewardType == RewardTypes.COIN) Persistence.SaveToString(model.amount, tempCoin);
					else if (model.RewardType == RewardTypes.GEMS) Persistence.SaveToString(model.amount, tempGem);
					else if (model.RewardType == RewardTypes.TICKET) Persistence.SaveToString(model.amount, tempTicket);
				}
				
				ProfileDetailPresenter.Instance.UnlockNotif(model.unlocks);

				//Director skip pop up
				view.skipBtn.OnClickAsObservable().Subscribe(_ => {
					view.skip();
					view.skipBtn.gameObject.SetActive(false);
					return;
				}).AddTo(disposable);

				//Icon level top bar
				int lvlActive = 0;
				// Slot i of the top bar shows the level i-2 steps from index, so slot 2 is the
				// current level; for index 1, slot 0 gets the studio icon labelled "1" and slots 1
				// and 2 get entries 0 and 1.
				if (index < 0) lvlActive = 2;
				for (int i = lvlActive; i < view.Icon.Length; i++)
				{
					int lvlIndex = index + (i - 2);
					if (lvlIndex < 0)
					{
						view.levelAnim[i].text = "1";
						view.Icon[i].sprite = Utility.GetIcon("Icon/Director/Studio");
					}
					else
					{
						view.Icon[i].sprite = Utility.GetIcon("Icon/Director/" + Database.DirectorLevel[lvlIndex].G2U_ID);
						view.levelAnim[i].text = Database.DirectorLevel[lvlIndex].level.ToString();
					}
				}
				view.Level.text = model.level.ToString();
				
				// Only these reward types carry an amount, which is abbreviated and inserted into
				// the localized title's format string.
				if (model.RewardType == RewardTypes.COIN ||
					model.RewardType == RewardTypes.GEMS ||
					model.RewardType == RewardTypes.POINT ||
					model.RewardType == RewardTypes.TICKET)
					view.Title.text = string.Format(I2.Loc.LocalizationManager.GetTermTranslation("Director Level Title/" + model.G2U_ID), Utility.ToAbbreviation(model.amount, false));
				else
					view.Title.text = I2.Loc.LocalizationManager.GetTermTranslation("Director Level Title/" + model.G2U_ID);

				view.discoveryReward.text = "+" + model.starReward;

				//Button Ok di pop up nya
				view.Okay.OnClickAsObservable().Subscribe(_ =>
				{
					Close();
					return;
				}).AddTo(disposable);

				// The decor tutorial flag passes decorPres so the view can hand control to the
				// tutorial; index 0 sets first, which makes the view play the "actionFirst" clip
				// instead of "action".
				if (tutor)
				{
					view.Open(decorPres, tutor, false);
					tutor = false;
				}
				else if (index == 0)
				{
					view.Open(null, false, true);
				}
				else
				{
					view.Open(null);
				}
			}
		}

		//Setting Pop Up sama hapus temp data
		public void Close()
		{
			isOpen = false;

			// delete temporary save data
			Persistence.Delete(tempUnlock);
			Persistence.Delete(tempGem);
			Persistence.Delete(tempCoin);
			Persistence.Delete(tempTicket);

			//unlock
			if (unlock.RewardType == RewardTypes.TAP)
			{
				PerkPersistence.Instance.savedLevelUpPerks.Add(new PerkModel(PerkType.TAP_EFF, unlock.amount, new string[] { "" }));
				PerkPersistence.Instance.Initialize();
			}
			else if (unlock.RewardType == RewardTypes.PROMINENCE)
			{
				PerkPersistence.Instance.savedLevelUpPerks.Add(new PerkModel(PerkType.GOLDEN_TICKET, unlock.amount, new string[] { "" }));
				PerkPersistence.Instance.Initialize();
			}
			UnlockPersistence.Instance.Unlock(unlock.unlocks, unlock.G2U_ID, unlock.UnlockType);

			//Tutorial
			if (unlock.unlocks == "Comedy Genre")
			{
				GlobalGameEvent.OnProgressionTrigger(ProgressionEvent.UnlockComedy);
			}
			else if (unlock.unlocks == "Bush Decoration")
			{
				GlobalGameEvent.OnProgressionTrigger(ProgressionEvent.UnlockBush);
			}
			
			// trigger popup decor if any
			if (unlock.UnlockType == UnlockTypes.DECOR || unlock.UnlockType == UnlockTypes.NONE)
			{
				// Matches the unlock types whose name Open stored in the temp unlock key.
				PropsPresenter.Instance.DecorPopUp(unlock.unlocks);
			}

			//reward
			if (unlock.RewardType != RewardTypes.NONE)
			{
				if (unlock.RewardType == RewardTypes.COIN)
				{
					// Each currency reward is spawned at the Okay button's position, and the star
					// reward appears one unit above it.
					bonus.AppearBonus_RainingCoin(unlock.amount, ItemTypes.LEVELUP, unlock.level, view.Okay.transform.position);
				}
				else if (unlock.RewardType == RewardTypes.GEMS)
				{
					bonus.AppearBonusGem_store(unlock.amount, unlock.level, view.Okay.transform.position, ItemTypes.LEVELUP);
				}
				else if (unlock.RewardType == RewardTypes.TICKET)
				{
					bonus.AppearCurrencies(RewardCategoryTypes.TICKET, ItemTypes.LEVELUP, unlock.level, unlock.amount, view.Okay.transform.position);
				}

			}

			// give star if any
			BonusPresenter.Instance.AppearBonusStar(unlock.starReward, ItemTypes.LEVELUP, "DISCOVER_NEW_ITEM", new Vector2(view.Okay.transform.position.x, view.Okay.transform.position.y + 1));

			// view.Close runs BacktoNormal(false), which also sets isOpen back to false.
			view.Close();

			//clear disposable
			disposable.Clear();
		}
	}
}
