/*
 * Numbered studio badge that picks one background and text slot by count. Count is remembered so
 * CheckCount can show the badge again later, for example after the circle is no longer expanded.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia {
	public class CircleStudioNotifView : MonoBehaviour {
        /// <summary>
        /// Indexed in parallel with background, so it must have at least as many entries.
        /// </summary>
        public Text[] countNotifText;
        public GameObject[] background;
        public int Count;
        public CircleView circle;
        
        public void Initialize()
        {
            for(int i =0 ; i < background.Length; i++)
            {
                background[i].SetActive(false);
                countNotifText[i].gameObject.SetActive(false);
            }
            gameObject.SetActive(false);
        }

        /// <summary>
        /// count must lie between 1 and background.Length, because slot count-1 is used; 0 would
        /// index -1. For example, Open(2) hides all slots, then activates background[1] and text[1]
        /// showing "2". While the circle is expanded nothing is shown, but Count is still stored.
        /// </summary>
        public void Open(int count)
        {
            if(!circle.isExpand)
            {
                gameObject.SetActive(true);
                for(int i =0 ; i < background.Length; i++)
                {
                    background[i].SetActive(false);
                    countNotifText[i].gameObject.SetActive(false);
                }
                background[count-1].SetActive(true);
                countNotifText[count-1].gameObject.SetActive(true);
                countNotifText[count-1].text = count.ToString();
            }
            Count = count;
        }
        public void Close()
        {
            gameObject.SetActive(false);
            Count = 0;
        }
        /// <summary>
        /// A stored Count of 0 means closed, so nothing is reopened.
        /// </summary>
        public void CheckCount()
        {
            
            if(Count > 0)
            {
                Open(Count);
            }
        }
	}
}
