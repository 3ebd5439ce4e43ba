using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Belvovia
{
	// The toast above the bottom menu: title, message, icon and, for a timed skill, its bar and time left.
	public class ToastItemView : MonoBehaviour
	{
		public Text titleTxt;
		public Text messageTxt;
		public Text timerTxt;
		public Image iconImg;
		public Image progressBar;
		public GameObject skillBar;

		private Tween tween;

		public void SetMenuHeight(float h)
		{
			RectTransform rect = GetComponent<RectTransform>();
			rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, h);
		}

		public void Open(string title, string message, Sprite icon, bool skill)
		{
			titleTxt.text = title;
			messageTxt.text = message;
			iconImg.sprite = icon;
			skillBar.SetActive(skill);
			gameObject.SetActive(true);

			if (tween != null)
				tween.Kill();
			tween = transform.DOScale(1f, 0.2f);
		}

		public void SetTimer(float progress, float duration)
		{
			progressBar.fillAmount = 1f - progress / duration;
			timerTxt.text = Utility.ToTime(duration - progress);
		}

		public void Close()
		{
			if (tween != null)
				tween.Kill();
			tween = transform.DOScale(0f, 0.2f).OnComplete(() => gameObject.SetActive(false));
		}
	}
}
