using UnityEngine;

// The scene singleton the game's managers derive from: Instance is the one in the scene (Singleton<T>).
public abstract class MonoBehaviourSingleton<T> : Singleton<T> where T : MonoBehaviour
{
}
