/*
 * On prestige, removes the backdrop sprite from every studio of the StudioBuildingView, which the
 * property finds again on each access.
 */
using UnityEngine;

namespace Belvovia
{
	public class StudioBuildingViewPrestige : PrestigeSystem
	{
        private StudioBuildingView studioBuildingView
        {
            get
            {
                return FindObjectOfType<StudioBuildingView>();
            }
        }

        protected override void Prestige_onPrestige()
        {
            for (int i = 0; i < studioBuildingView.backdrop.Length; i++)
            {
				studioBuildingView.backdrop[i].sprite = null;
            }
        }
    }
}
