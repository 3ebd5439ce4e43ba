/*
 * Shows an earned secret item. StartEffect loads the display sprite named after the model's id,
 * keeps the model and calls the view's Open. Instance finds the scene's presenter on first access
 * and caches it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;
using Belvovia;

namespace Belvovia {
    public class SecretItemPresenter : MonoBehaviour {
        
        public SecretItemView                   view;
        public SecretMovieModel                 model;

        private static SecretItemPresenter instance;

        private void Awake () {

        }

        /// <summary>
        /// The sprite comes from the parameter, so it is set correctly even before the field is
        /// overwritten.
        /// </summary>
        public void StartEffect(SecretMovieModel model)
        {
            view.ItemSprite.sprite = Utility.GetIcon ("Secret Items Display/" + model.G2U_ID);
            this.model = model;
            view.Open ();
        }

        public static SecretItemPresenter Instance {
            get {
                if (!instance) {
                    instance = FindObjectOfType(typeof(SecretItemPresenter)) as SecretItemPresenter;
                }
                return instance;
            }
        }
    }
}
