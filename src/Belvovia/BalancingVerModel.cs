/*
 * Serializable holder for a single balancingVersion string, with no behaviour.
 */
namespace Belvovia
{
    [System.Serializable]
    public class BalancingVerModel
    {
        public string balancingVersion;
    }
}
