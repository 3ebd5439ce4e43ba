/*
 * Shows or hides the studio menu by toggling its own game object.
 */
using UnityEngine;

namespace Belvovia
{
	public class StudioMenuView : MonoBehaviour
	{
		private void Start()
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
