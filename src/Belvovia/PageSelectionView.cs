/*
 * Drives the page selector, where buttons, images, indicators and dots share one index per page,
 * five by default. ScaleUp highlights a page and ScaleDown reverts it. Disable greys a page out
 * and blocks its button, while Enable restores the colour and interaction.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia {
	public class PageSelectionView : MonoBehaviour {
        public Button[] buttons = new Button[5];
        public Image[] images = new Image[5];
        public GameObject[] indicator = new GameObject[5];
        public Image[] dots = new Image[5];

        public void ScaleUp(int order)
        {
            ArrowIndicator(order, true);
            // Two Yoyo loops scale the dot to 1.25 and back once.
            dots[order].transform.DOScale(new Vector3(1.25f,1.25f,1f),0.1f).SetLoops(2,LoopType.Yoyo);
            dots[order].color = new Color32(255,255,255,255);
            // Hides the page image while it is selected; ScaleDown shows it again.
            images[order].enabled = false;
        }
        public void ScaleDown(int order)
        {
            ArrowIndicator(order, false);
            dots[order].color = new Color32(90,90,90,255);
            images[order].enabled = true;
        }
        public void Disable(int order)
        {
            dots[order].color = new Color32(90,90,90,255);
            images[order].color = new Color32(90,90,90,255);
            indicator[order].GetComponent<Image>().color = new Color32(90,90,90,255);
            buttons[order].interactable = false;
        }
        /// <summary>
        /// The indicator colour set by Disable is not reset here; it returns to white only when
        /// ArrowIndicator runs.
        /// </summary>
        public void Enable(int order)
        {
            dots[order].color = new Color32(255,255,255,255);
            images[order].color = new Color32(255,255,255,255);
            buttons[order].interactable = true;
        }

        public void ArrowIndicator(int order, bool active)
        {
            indicator[order].SetActive(active);
            indicator[order].GetComponent<Image>().color = new Color32(255,255,255,255);
            if(active)
                indicator[order].transform.DOLocalMoveY(60.5f,0.2f).SetLoops(2,LoopType.Yoyo);
            else 
            {
                // Rewinding snaps the arrow and dot back to their start position and scale, so an
                // interrupted bounce leaves no offset.
                indicator[order].transform.DORewind(true);
                dots[order].transform.DORewind(true);
            }
        }
	}
}
