/*
 * Shows a genre's icon and name. Open reads them from the linked Genre, so genre must be assigned
 * and initialized first; Close does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia
{
    public class GenreItemView : MonoBehaviour
    {
        public Genre genre;

        public Image  iconImg;
        public Text   titleTxt;
        public Button chooseBtn;

        public void Open()
        {
            iconImg.sprite  = genre.icon;
            titleTxt.text   = genre.name;
        }

        public void Close()
        {
        }
    }
}
