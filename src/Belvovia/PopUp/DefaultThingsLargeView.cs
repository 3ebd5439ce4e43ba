/*
 * Backdrop for large popups: every open variant simply activates the object, and OpenLaunching
 * ignores its studio argument.
 */
using UnityEngine;

namespace Belvovia.PopUp
{
	public class DefaultThingsLargeView : MonoBehaviour
	{
		public void OpenLaunching(Studio studio)
		{
			gameObject.SetActive(true);
		}

		public void OpenDisband()
		{
			gameObject.SetActive(true);
		}

		public void OpenEvolve()
		{
			gameObject.SetActive(true);
		}

		public void OpenPrestige()
		{
			gameObject.SetActive(true);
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
