/*
 * Shows or hides the trophy menu by toggling its own GameObject.
 */
namespace Belvovia
{
	using UnityEngine;

	public class TrophyMenuView : MonoBehaviour
	{
        // Unity
        private void Start ()
		{
		}

		public void Open ()
		{
			gameObject.SetActive(true);
		}

		public void Close ()
		{
			gameObject.SetActive(false);
		}

	}
}
