/*
 * Chooses between the grey locked store and the coloured store from PropsView's unlock flag.
 * OnInit must run first: when locked it instantiates the grey prefab under parent and keeps its
 * StoreBuildingView for SpawnBuilding.
 */
using DG.Tweening;
using UnityEngine;

namespace Belvovia
{
    public class StoreViewManager : MonoBehaviour
    {
        public GameObject greyStore;
        public GameObject colorStore;
        public Transform parent;
        public PropsView propView;
        [HideInInspector]
        public StoreBuildingView buildingGray;
        public StoreBuildingView buildingColor;
        [HideInInspector]
        public bool unlocked;

        public void OnInit()
        {
            unlocked = propView.isUnlock;
            SetBuilding();
        }

        /// <summary>
        ///Spawning the corresponding building based on the unlock state
        /// </summary>
        public void SpawnBuilding()
        {
            // Locked: the grey building plays its despawn, and after the "store_despawn" clip
            // length it is destroyed and the coloured building spawns; unlocked turns true only
            // when that delay ends.
            if (!unlocked)
            {
                buildingGray.anim.enabled = true;
                buildingGray.anim.SetTrigger("despawn");

                float despawnDuration = Utility.GetAnimLength(buildingGray.anim, "store_despawn");
                DOVirtual.DelayedCall(despawnDuration, () =>
                {
                    Destroy(buildingGray.gameObject);
                    colorStore.SetActive(true);
                    buildingColor.anim.SetTrigger("spawn");
                    unlocked = true;
                });
            }
            else
            {
                colorStore.SetActive(true);
                buildingColor.anim.SetTrigger("spawn");
            }

            // Hidden immediately in both branches, not after the delay.
            propView.pageAnim.SetActive(false);
        }

        /// <summary>
        /// Set the building based on the unlocked state
        /// </summary>
        private void SetBuilding()
        {
            if (unlocked)
            {
                colorStore.SetActive(true);
            }
            else
            {
                colorStore.SetActive(false);
                GameObject og = Instantiate(greyStore);
                og.transform.SetParent(parent, false);
                buildingGray = og.GetComponent<StoreBuildingView>();
            }
        }
    }
}
