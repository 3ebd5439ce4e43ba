/*
 * On prestige, hides every show display panel of the TV show building view, which is found by a
 * scene search on each property access.
 */
namespace Belvovia
{
	public class TVShowBuildingViewPrestige : PrestigeSystem
	{
		TVShowBuildingView tvShowBuildingView
        {
            get
            {
                return UnityEngine.Object.FindObjectOfType<TVShowBuildingView>();
            }
        }

		protected override void Prestige_onPrestige()
        {
			for (var i = 0; i < tvShowBuildingView.showDisplay.Length; i++)
            {
				tvShowBuildingView.showDisplay[i].gameObject.SetActive(false);
            }
        }
    }
}
