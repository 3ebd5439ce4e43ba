/*
 * Spawn effect helper: OnPlaySpawn turns on every particle object and, through a DOTween delayed
 * call, turns them all off again 2 seconds later. An empty array does nothing.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class PropsAnimationHelper : MonoBehaviour {

    public GameObject[] particles;
    /// <summary>
    /// Delay in seconds before the particles are switched off.
    /// </summary>
    private float time = 2f;

    public void OnPlaySpawn()
    {
        int length = particles.Length;
        if (length <= 0) return;
        for (int i = 0; i < length; i++)
        {
            particles[i].SetActive(true);
        }
        DOVirtual.DelayedCall(time, DeactivateObjects);
    }

    void DeactivateObjects()
    {
        int length = particles.Length;
        if (length <= 0) return;
        for (int i = 0; i < length; i++)
        {
            particles[i].gameObject.SetActive(false);
        }
        for (int i = particles.Length, j = 0; j < i; j++)
        {
            particles[j].SetActive(false);
        }
    }
}
