/*
 * Resets the player's progress on prestige: coin, experience and the current bar slot go to zero,
 * and director level and tap effect go to one. The current experience is then refreshed from these
 * values.
 */
using UnityEngine;
using UniRx;

namespace Belvovia {
	public class PlayerPersistencePrestige : PrestigeSystem {
		
		/// <summary>
		/// Looked up with FindObjectOfType on every access, so each reset line below repeats the
		/// scene search.
		/// </summary>
		private PlayerPersistence playerPersistence {get{return FindObjectOfType <PlayerPersistence>();}}

		public PlayerPersistencePrestige() {}

        protected override void Prestige_onPrestige()
        {
            playerPersistence.coin.Value = 0;
            playerPersistence.directorLevel.Value = 1;
            playerPersistence.tapEffect.Value = 1;
            playerPersistence.exp.Value = 0;
            playerPersistence.currentBarSlot.Value = 0;
            playerPersistence.RefreshCurrentExp();
		}
	}

}
