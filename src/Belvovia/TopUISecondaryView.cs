/*
 * Secondary top bar for director level and experience. Initialize sets the localized level-up
 * label, hides the bar and caches its transform; OpenMenu and CloseMenu use that cached transform,
 * so Initialize must run first. OpenMenu slides the bar to local Y 0 and CloseMenu to 320, then
 * deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia
{
	using I2.Loc;
	using DG.Tweening;

	public class TopUISecondaryView : MonoBehaviour
	{
		public Text directorLevelTxt;
		public Text NextlevelText;
		public Text CurrentExp;
		public Text TotalExp;
		public Text LevelUpLocText;
		public RectTransform expBarImg;
		public RectTransform expBarLine;

		Transform myTransform;
		Tween tween;

		public void Initialize()
		{
			LevelUpLocText.text = LocalizationManager.GetTermTranslation ("Extra/LEVELUP");
			gameObject.SetActive (false);
			myTransform = transform;
		}

		public void OpenMenu()
		{
			if (tween != null)
				tween.Kill();

			tween = myTransform.DOLocalMoveY(0f, 0.3f);

			// Activated after the tween is created.
			gameObject.SetActive(true);

		}

		public void CloseMenu()
		{
			tween = myTransform.DOLocalMoveY(320f, 0.3f).OnComplete(UnactiveMenu);
		}

		private void UnactiveMenu()
		{
			gameObject.SetActive(false);
		}

	}
}
