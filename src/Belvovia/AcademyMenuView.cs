/*
 * Shows or hides the academy menu by toggling its own GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia
{
	public class AcademyMenuView : MonoBehaviour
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
