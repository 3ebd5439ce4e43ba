using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using MovementEffects;
using System.Collections.Generic;

namespace Belvovia
{
	/// <summary>
	/// Bubble widget that tweens itself and its arrow between a menu-open layout and a menu-closed
	/// layout, and hides itself five seconds after each message.
	/// </summary>
	public class BubbleView : MonoBehaviour
	{
		public Text text;
		public Transform arrow;

		private Transform myTransform;
		private Coroutine coroutine;
		public void Initialize()
		{
			myTransform = transform;

			gameObject.SetActive(false);
		}

		public void OpenMenu()
		{
			myTransform.DOLocalMoveX(200, 0.28f);
			myTransform.DOLocalMoveY(400, 0.28f);
			arrow.DOLocalMoveX(-135f, 0.28f);
			arrow.DOLocalMoveY(-75f, 0.28f);
			arrow.DOScale(2f, 0.28f);
			arrow.DORotate(new Vector3(0, 0, 0), 0.28f);
		}

		public void CloseMenu()
		{
			
			myTransform.DOLocalMoveX(230, 0.35f);
			myTransform.DOLocalMoveY(-515, 0.35f);
			arrow.DOLocalMoveX(-175f, 0.35f);
			arrow.DOLocalMoveY(-5f, 0.35f);
			arrow.DOScale(1f, 0.35f);
			arrow.DORotate(new Vector3(0, 0, -35), 0.35f);
			
		}
		public void Show(string text)
		{
			gameObject.SetActive(true);
			// Killing the "Hide"-tagged coroutine before starting a new one restarts the 5 s
			// countdown. An older timer therefore cannot hide a newer message early.
			Timing.KillCoroutines("Hide");
			this.text.text = text;
			Timing.RunCoroutine(HideDelay(), "Hide");
		}
		IEnumerator<float> HideDelay()
		{
			yield return Timing.WaitForSeconds(5);
			gameObject.SetActive(false);
		}


	}
}
