/*
 * Holds the offline claim button and a shared CompositeDisposable, and shows or hides its own game
 * object; Initialize starts it hidden.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia
{
    public class CircleOfflineView : MonoBehaviour
    {
        public Button ClaimButton;

        public CompositeDisposable disposable = new CompositeDisposable();

        public void Initialize()
        {
            gameObject.SetActive(false);
        }

        public void Open()
        {
            gameObject.SetActive(true);
        }

        public void Close() 
        {
            gameObject.SetActive(false); 
        }
    }
}
