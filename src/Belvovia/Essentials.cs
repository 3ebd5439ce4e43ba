using System;
using Belvovia.CrossPromote;
using UnityEngine;

namespace Belvovia
{
    // Splash step "Essentials": keeps the service managers of the splash alive for the main game, then calls back.
    public class Essentials : MonoBehaviour
    {
        public void Initialize(Action callback)
        {
            MonoBehaviour[] managers = { PersistenceManager.Instance, GameServiceManager.Instance, CrossPromoteManager.Instance, PushNotifManager.Instance };
            foreach (var manager in managers)
            {
                if (manager) DontDestroyOnLoad(manager.gameObject);
            }

            if (callback != null) callback();
        }
    }
}
