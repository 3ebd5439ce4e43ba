/*
 * Serializable holder for remote configuration values, with liveAppVer turned into a
 * System.Version on each read.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Belvovia
{
    [Serializable]
    public class RemoteConfigModel{

        public RemoteConfigModel(){
        }

        public string configID;
        public string liveAppVer;

        /**
         handled data
         */
        public Version AppVersion {
            // Null when liveAppVer is null or empty; otherwise it is parsed anew on every access,
            // so "1.2.3" gives Version 1.2.3.
            get {
                if (string.IsNullOrEmpty(liveAppVer)){
                    return null;
                }
                return new Version(liveAppVer);
            }
        }
    }
}
