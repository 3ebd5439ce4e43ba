/*
 * Backdrop for small popups. Each open method activates the object and pops whitebackground to 1.2
 * scale and back to 1.0, over 0.1 s each; the methods differ only in name.
 */
using UnityEngine;
using I2.Loc;
using DG.Tweening;

namespace Belvovia.PopUp
{
	public class DefaultThingsSmallView : MonoBehaviour
	{
		public Transform whitebackground;

		public void OpenBuyConfirmation()
		{
			gameObject.SetActive(true);

			whitebackground.DOScale(1.2f, 0.1f).OnComplete(() =>
			{
				whitebackground.DOScale(1.0f, 0.1f);
			});
		}

		public void OpenLeave()
		{
			gameObject.SetActive(true);

			whitebackground.DOScale(1.2f, 0.1f).OnComplete(() =>
			{
				whitebackground.DOScale(1.0f, 0.1f);
			});
		}

		public void OpenWatchAds()
		{
			gameObject.SetActive(true);

			whitebackground.DOScale(1.2f, 0.1f).OnComplete(() =>
			{
				whitebackground.DOScale(1.0f, 0.1f);
			});
		}

        public void Open()
        {
            gameObject.SetActive(true);

            whitebackground.DOScale(1.2f, 0.1f).OnComplete(() =>
            {
                whitebackground.DOScale(1.0f, 0.1f);
            });
        }

        public void Close()
		{
			// After this reset to half scale, the next open grows the background from 0.5 to 1.2
			// within 0.1 s.
			whitebackground.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			gameObject.SetActive(false);
		}
	}
}
