/*
 * On prestige, clears the character reference in every spot of each active BuildingPresenter found
 * in the scene, so all buildings report free spots afterwards.
 */
using UnityEngine;

namespace Belvovia
{
    public class BuildingPresenterPrestige : PrestigeSystem {

        protected override void Prestige_onPrestige()
        {
            foreach (BuildingPresenter presenter in FindObjectsOfType<BuildingPresenter>())
            {
                for (int i = 0; i < presenter.spots.Length; i++)
                {
                    presenter.spots[i].character = null;
                }
            }
        }
    }
}
