/*
 * Wraps one show display panel: a caption text, a main Spine animation played with a chosen skin,
 * and an optional upgrade Spine that hides itself whenever its animation completes.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

namespace Belvovia
{
    public class TVShowDisplayEffectView : MonoBehaviour
    {
        public Text EffectText;
        public SkeletonAnimation anim;
        public SkeletonAnimation upgradeAnime;

        public void Start()
        {
            if (upgradeAnime != null) {
                upgradeAnime.AnimationState.Complete += delegate { 
                    upgradeAnime.gameObject.SetActive (false); 
                };
                upgradeAnime.gameObject.SetActive (false);
            }
        }

        public void WriteText(string txt)
        {
            EffectText.text = txt;
        }

        public void PlaySpine(string txt)
        {
            anim.gameObject.SetActive(true);
            anim.skeleton.SetSkin(txt);
            anim.state.SetAnimation(0, "animation", false);
        }

        public void PlayUpgradeSpine()
        {
            // When the upgrade animation is already showing, the new pass is appended to track 0
            // with no delay rather than restarting it, so rapid upgrades play back to back.
            if (!upgradeAnime.gameObject.activeInHierarchy)
            {
                upgradeAnime.gameObject.SetActive(true);
                upgradeAnime.state.SetAnimation(0, "animation", false);
            }
            else
            {
                upgradeAnime.state.AddAnimation(0, "animation", false, 0f);
            }
        }
    }
}
