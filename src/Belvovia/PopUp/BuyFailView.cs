/*
 * Shows or hides a purchase-failure panel by toggling its GameObject; OkayButton gets no handler
 * here.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia.PopUp
{
	public class BuyFailView : MonoBehaviour
	{
		public Button OkayButton;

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
