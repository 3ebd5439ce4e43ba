/*
 * Slides the primary top bar and the bottom page-selection bar in and out with DOTween. On the
 * first OpenMenu it pins the bottom bar's anchored Y to 15 and records its local Y as the base
 * height. Each OpenMenu then tweens the top bar to local Y 2 and the bottom bar to anchored Y 15,
 * or toward 35 on iPhone X, where the tutorial page bar is aligned to it on completion. CloseMenu
 * moves the top bar to Y 320 and the bottom bar 500 below its base, and deactivates both when the
 * top tween ends.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using MovementEffects;
using DG.Tweening;

namespace Belvovia
{
    public class TopUIPrimaryView : MonoBehaviour
    {
        public Text         goldenTicketTxt;
        public Text         coinTxt;
        public Text         gemTxt;
		public Text         starPointTxt;

        public Button       goldenTicketBtn;
        public Button       coinBtn;
        public Button       gemBtn;
		public Button       starPointBtn;
		public Transform 	pageSelectionBottom;
		public Transform 	pageSelectionTutorial;
        public Button		profileBtn;
        public Button		settingBtn;
        public Button		encyclopediaBtn;

		private RectTransform rectPageBottom;
        private Tween tween;

		private float		pageBasePos;
		private bool 		isSet;

        public void Initialize()
        {
            gameObject.SetActive(true);
		 	pageSelectionBottom.gameObject.SetActive(true);
        }

        public void OpenMenu()
        {
            // Kills a running open or close tween so that a close's completion cannot deactivate a
            // menu that is reopening.
            if (tween != null)
                tween.Kill();

			if (isSet == false)
			{
				rectPageBottom = pageSelectionBottom.GetComponent<RectTransform>();
				rectPageBottom.anchoredPosition = new Vector2(rectPageBottom.anchoredPosition.x, 15f);
				// Read after the anchored Y is set to 15, so CloseMenu's target is measured from
				// the open position.
				pageBasePos	= pageSelectionBottom.localPosition.y;
				isSet = true;
			}

            gameObject.SetActive(true);
            tween = transform.DOLocalMoveY(2f, 0.3f);
		 	pageSelectionBottom.gameObject.SetActive(true);

			var bottomRect = pageSelectionBottom.GetComponent<RectTransform>();
			bottomRect.DOAnchorPosY(15f, 0.3f);
			// On iPhone X a second tween runs toward 35; when it finishes, the tutorial page bar
			// copies the bottom bar's anchored position.
			if (CanvasManager.IsIphoneX)
			{
			 	bottomRect.DOAnchorPosY(35f, 0.3f).OnComplete(() =>
				{
			 		pageSelectionTutorial.GetComponent<RectTransform>().anchoredPosition = bottomRect.anchoredPosition;
				});
			}
        }

        public void CloseMenu()
        {
            if (tween != null)
                tween.Kill();

			// Only this top-bar tween deactivates both bars; the bottom tween below has no
			// completion handler.
			tween = transform.DOLocalMoveY(320f, 0.3f).OnComplete(UnactiveMenu);
            pageSelectionBottom.DOLocalMoveY(pageBasePos - 500f, 0.3f);
        }

        private void UnactiveMenu()
        {
            gameObject.SetActive(false);
			pageSelectionBottom.gameObject.SetActive(false);
        }

    }
}
