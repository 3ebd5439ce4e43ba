/*
 * Stores a FeaturingItemView and an optional Talent in Initialize, which must run first, then
 * forwards each Open, locked Open(level), OpenEmpty and Close call straight to that view.
 */
using MovementEffects;
using UnityEngine;

namespace Belvovia
{
    public class Featuring : MonoBehaviour
    {
        private Talent talent;

        FeaturingItemView view;

        public void Initialize(FeaturingItemView view, Talent talent = null)
        {
            this.talent = talent;
            this.view = view;
        }

    
        public void Open()
        {
            view.Open();
        }

        public void Open(int levelRequired)
        {
            view.Open(levelRequired);
        }

        public void OpenEmpty()
        {
            view.OpenEmpty();
        }

        public void Close()
        {
            view.Close();
        }
    }
}
