/*
 * Keeps a pool of 20 studio effects. InitStart creates them under this transform, and
 * InitializeEffect must follow it to apply a genre to each. PlayEffect plays the first effect not
 * active in the hierarchy and does nothing when all are busy.
 */
using System;
using UnityEngine;
using Spine.Unity;
using UniRx;

namespace Belvovia
{
	public class StudioEffectView : MonoBehaviour, InitializerStart
	{
		public StudioEffect[] effects;
		private int maxEffect = 20;

        public void InitStart(Action callback)
        {
			effects = new StudioEffect[maxEffect];
			for (int i = 0; i < maxEffect; i++)
            {
				effects[i] = Utility.GetStudioEffect();
				effects[i].transform.SetParent(transform);
            }
			
			if (callback != null)
				callback();
        }

		public void InitializeEffect(Genre genre)
        {
			for (int i = 0; i < maxEffect; i++)
            {
				effects[i].Initialize(genre);
            }
        }

		public void PlayEffect()
        {
			for (int i = 0; i < effects.Length; i++)
            {
				if (!effects[i].gameObject.activeInHierarchy)
                {
					effects[i].Play();
					break;
                }
            }
        }
    }
}
