/*
 * MonoBehaviour singleton that holds only a private id field.
 */
using UnityEngine;
using GameAnalyticsSDK;

namespace Belvovia {
public class FacebookLogIn:MonoBehaviourSingleton<FacebookLogIn> {
	string id;
}
}
