/*
 * Serializable perk record with a type, an amount, target ids and a chance that the constructor
 * leaves at zero.
 */
namespace Belvovia
{
	[System.Serializable]
	public class PerkModel
	{
		public PerkType type;
		public double amount;
		public string[] targetID;
		public float chance;
		public PerkModel(PerkType type, double amount,  string[] targetID)
		{
			this.type = type;
			this.amount = amount;
			this.targetID = targetID;
		}
	}
}
