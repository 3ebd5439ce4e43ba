/*
 * Scene singleton that holds a list of saved secret item strings and a key prefix. Instance finds
 * the component in the scene on first access and caches it.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace Belvovia{
    public class SecretItemPersistence : MonoBehaviour {
        
        private string SecretItemKeys = "SecretItem/";

        public List<string> SecretItemSave = new List<string>();

        private static Belvovia.SecretItemPersistence instance;

        private void Awake () {

        }

        /// <summary>
        /// The scene search runs again only if the cached instance is missing or destroyed.
        /// </summary>
        public static SecretItemPersistence Instance {
            get {
                if (!instance) {
                    instance = FindObjectOfType(typeof(SecretItemPersistence)) as SecretItemPersistence;
                }
                return instance;
            }
        }
    }
}
