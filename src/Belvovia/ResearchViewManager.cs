/*
 * Chooses between a grey locked building and the colored building. OnInit reads the unlock state
 * from PropsView, then shows the colored building or instantiates the grey one. SpawnBuilding
 * swaps grey for colored with a despawn animation followed by a spawn animation.
 */
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia
{
    public class ResearchViewManager : MonoBehaviour
    {
        public GameObject greyResearch;
        public GameObject colorResearch;
        public Transform parent;
        public PropsView propView;

        [HideInInspector] public ResearchBuildingView buildingGray;
        public ResearchBuildingView buildingColor;
        [HideInInspector] public bool unlocked;

        public void OnInit()
        {
            unlocked = propView.isUnlock;
            SetBuilding();
        }

        /// <summary>
        /// The locked path needs buildingGray, which exists only if OnInit ran while locked;
        /// unlocked turns true only after the despawn clip's length has passed and the grey object
        /// is destroyed.
        /// </summary>
        public void SpawnBuilding()
        {
            if (!unlocked)
            {
                buildingGray.anim.enabled = true;
                buildingGray.anim.SetTrigger("despawn");
                float delay = Utility.GetAnimLength(buildingGray.anim, "research_factory_despawn");
                DOVirtual.DelayedCall(delay, () =>
                {
                    Destroy(buildingGray.gameObject);
                    colorResearch.SetActive(true);
                    buildingColor.anim.SetTrigger("spawn");
                    unlocked = true;
                });
            }
            else
            {
                colorResearch.SetActive(true);
                buildingColor.anim.SetTrigger("spawn");
            }
            propView.pageAnim.SetActive(false);
        }

        private void SetBuilding()
        {
            if (unlocked)
            {
                colorResearch.SetActive(true);
            }
            else
            {
                colorResearch.SetActive(false);
                // The grey copy is created at runtime under parent, so SpawnBuilding can destroy
                // it later.
                GameObject g = Instantiate(greyResearch);
                g.transform.SetParent(parent, false);
                buildingGray = g.GetComponent<ResearchBuildingView>();
            }
        }
    }
}
