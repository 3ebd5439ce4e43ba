/*
 * Shows or hides a background panel by switching its GameObject on and off. Close does this
 * immediately through UnactiveMenu, with no animation.
 */
using UnityEngine;
using UniRx;
using UnityEngine.UI;

namespace Belvovia
{
    public class BackgroundPanelView : MonoBehaviour
    {
        public Image black;
        public Button button;

        public void Open()
        {
            gameObject.SetActive(true);
        }

        public void Close()
        {
            UnactiveMenu();
        }

        void UnactiveMenu()
        {
            gameObject.SetActive(false);
        }
    }
}
