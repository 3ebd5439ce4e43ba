/*
 * Declares CloudSaveError, an exception that carries only the message passed to its base
 * constructor.
 */
using System;
using Newtonsoft.Json;
using Parse;
using UnityEngine;
using Belvovia;
using Stores;
using GameAnalyticsSDK;

namespace Belvovia {
public class CloudSaveError : Exception { public CloudSaveError(string message) : base(message) { } }
}
