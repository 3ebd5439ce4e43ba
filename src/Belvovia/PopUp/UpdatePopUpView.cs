/*
 * Popup that shows one of three localized messages (restart, update or logged in) above a single
 * button, opening with a short scale bounce. Initialize and Close both leave it hidden at half
 * scale, so every Open tween starts from 0.5, grows to 1.2 in 0.1 s and settles to 1 in another
 * 0.1 s.
 */
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia.PopUp{
		public class UpdatePopUpView : MonoBehaviour {

				public Button OkayButton;
				public Text titleText;
				public Text infoText;
				public Text buttonText;

				public void Initialize(){

						gameObject.transform.localScale = new Vector3 (0.5f, 0.5f, 0.5f);
						gameObject.SetActive (false);
				}

				/// <summary>
				/// Any other type string keeps whatever texts were shown last.
				/// </summary>
				public void Open(string type){

						if (type == "restart") {
								titleText.text = LocalizationManager.GetTermTranslation ("UI/POPUP_UPDATE_RESTARTTITLE");
								infoText.text = LocalizationManager.GetTermTranslation ("UI/POPUP_UPDATE_RESTARTINFO");
								buttonText.text = LocalizationManager.GetTermTranslation ("UI/POPUP_UPDATE_RESTARTBUTTON");
						} else if (type == "update") {
								titleText.text = LocalizationManager.GetTermTranslation ("UI/POPUP_UPDATE_TITLE");
								infoText.text = LocalizationManager.GetTermTranslation ("UI/POPUP_UPDATE_INFO");
								buttonText.text = LocalizationManager.GetTermTranslation ("UI/POPUP_UPDATE_BUTTON");
						} else if (type == "done") {
								titleText.text = LocalizationManager.GetTermTranslation ("UI/POPUP_UPDATE_LOGGEDINTITLE");
								infoText.text = LocalizationManager.GetTermTranslation ("UI/POPUP_UPDATE_LOGGEDININFO");
								buttonText.text = LocalizationManager.GetTermTranslation ("UI/POPUP_UPDATE_LOGGEDINBUTTON");
						}

						gameObject.SetActive (true);
						gameObject.transform.DOScale (1.2f, 0.1f).OnComplete(() => {
								gameObject.transform.DOScale(1, 0.1f);
						});
				}

				public void Close(){
						gameObject.transform.localScale = new Vector3 (0.5f, 0.5f, 0.5f);
						gameObject.SetActive (false);
				}
		}
}
