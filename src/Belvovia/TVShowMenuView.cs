/*
 * Shows or hides the TV show menu by toggling its own game object.
 */
using UnityEngine;

namespace Belvovia
{
    public class TVShowMenuView : MonoBehaviour
    {
        void Start()
        {
        }

        public void Open()
        {
            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
