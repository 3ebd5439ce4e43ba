/*
 * Top bar with currency and level fields that starts hidden. It slides over 0.3 s to local Y 800
 * when opened and to 1120 when closed, then deactivates itself once the close tween completes.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using I2.Loc;
using DG.Tweening;

namespace Belvovia
{
    public class TopUIView : MonoBehaviour
    {
        public Text         goldenTicketTxt;
        public Text         coinTxt;
        public Text         gemTxt;
	 
		public Text         directorLevelTxt;
		public Image		expBarImg;

		public Button		profileBtn;
		public Button		settingBtn;
		public Button		encyclopediaBtn;

        private Tween tween;

        /// <summary>
        /// Hiding on Start means the bar appears only through OpenMenu.
        /// </summary>
        private void Start()
        {
            gameObject.SetActive(false);
        }
        public void OpenMenu()
        {
            // Kills a pending close so its completion cannot deactivate the bar after it reopens.
            if (tween != null)
                tween.Kill();

            tween = transform.DOLocalMoveY(800, 0.3f);

            gameObject.SetActive(true);

        }

        public void CloseMenu()
        {
            tween = transform.DOLocalMoveY(1120f, 0.3f).OnComplete(UnactiveMenu);
        }

        private void UnactiveMenu()
        {
            gameObject.SetActive(false);
        }

    }
}
