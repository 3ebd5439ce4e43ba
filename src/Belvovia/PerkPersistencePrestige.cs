/*
 * On prestige, rebuilds the perk list by rerunning Initialize on the scene's PerkPersistence.
 */
using UnityEngine;

namespace Belvovia
{
	public class PerkPersistencePrestige : PrestigeSystem
	{

		PerkPersistence perkPersistence { get { return FindObjectOfType<PerkPersistence>(); } }

		protected override void Prestige_onPrestige ()
		{
			perkPersistence.Initialize ();
		}
	}
}
