/*
 * Chooses between the grey and colour versions of the TV show building and plays the swap when it
 * unlocks. OnInit reads the unlocked flag from the props view and must run before SpawnBuilding,
 * because only SetBuilding creates the grey copy that SpawnBuilding despawns.
 */
using UnityEngine;
using DG.Tweening;
using MovementEffects;

namespace Belvovia
{
    public class TVShowViewManager : MonoBehaviour
    {
        public GameObject greyTVShow;
        public GameObject colorTVShow;

        public Transform parent;
        public PropsView propView;

        [HideInInspector]
        public TVShowBuildingView buildingGray;
        public TVShowBuildingView buildingColor;
        [HideInInspector]
        public bool unlocked;

        public void OnInit()
        {
            unlocked = propView.isUnlock;
            SetBuilding();
        }

        public void SpawnBuilding()
        {
            if (unlocked == false)
            {
                buildingGray.anim.enabled = true;
                buildingGray.anim.SetTrigger("despawn");

                float animLength = Utility.GetAnimLength(buildingGray.anim, "tv_show_despawn");
                // The swap waits the despawn clip's length, ignoring time scale, and unlocked
                // turns true only when the grey copy is destroyed and the colour building spawns.
                DOVirtual.DelayedCall(animLength, () =>
                {
                    Destroy(buildingGray.gameObject);
                    colorTVShow.SetActive(true);
                    buildingColor.anim.SetTrigger("spawn");
                    unlocked = true;
                }, true);
            }
            else
            {
                colorTVShow.SetActive(true);
                buildingColor.anim.SetTrigger("spawn");
            }

            propView.pageAnim.SetActive(false);
        }

        void SetBuilding()
        {
            if (unlocked == true)
            {
                colorTVShow.SetActive(true);
            }
            else
            {
                colorTVShow.SetActive(false);

                // The grey building is instantiated fresh under parent, keeping its local
                // transform.
                var gray = Instantiate(greyTVShow);
                gray.transform.SetParent(parent, false);
                buildingGray = gray.GetComponent<TVShowBuildingView>();
            }
        }
    }
}
