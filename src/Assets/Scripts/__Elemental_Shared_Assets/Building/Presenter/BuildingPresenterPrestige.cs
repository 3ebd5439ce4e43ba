using UnityEngine;

namespace Belvovia
{
    public class BuildingPresenterPrestige : PrestigeSystem {

        BuildingPresenter buildingPresenter
        {
            get
            {
                return FindObjectOfType<BuildingPresenter>();
            }
        }

        protected override void Prestige_onPrestige()
        {
            for (int i = 0; i < buildingPresenter.spots.Length; i++)
            {
                buildingPresenter.spots[i].character = null;
            }
        }
    }
}
