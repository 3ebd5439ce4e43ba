/*
 * View for a secret item reward. Start fills the localized title and subtitle, Initialize hides
 * the object, and PlaySound plays the pickup clip through SoundEffect. Close hides the object
 * after three seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;
using System;
using System.Collections.Generic;
using Belvovia;

namespace Belvovia {
    public class SecretItemView : MonoBehaviour {

        Action 				callback;
        public Animator     ItemEffect;
        public Image		ItemSprite;
        public AudioClip    SecretItemGet;
        public Text titleText, subTitle;

        void Start()
        {
            titleText.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/SIDEPANEL_ENCYCLOPEDIA_SECRETPOSTER_TITLE");
            subTitle.text = I2.Loc.LocalizationManager.GetTermTranslation("UI/SIDEPANEL_ENCYCLOPEDIA_SECRETPOSTER_SUBTITLE");
        }

        public void Initialize() {
            gameObject.SetActive (false);
        }
        
        public void Open() {
        }

        public void PlaySound() {
            SoundEffect.Instance.PlaySound(SecretItemGet);
        }

        /// <summary>
        /// Close is a MEC coroutine: calling it on its own only builds the iterator, so it has to
        /// be run through Timing.RunCoroutine before the delay and hide take effect.
        /// </summary>
        IEnumerator<float> Close(){
            yield return Timing.WaitForSeconds (3f);
            gameObject.SetActive (false);
        }
    }
}
