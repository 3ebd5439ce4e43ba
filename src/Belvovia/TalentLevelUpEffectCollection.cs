/*
 * Pools the Effect components found on this object's direct children and plays the first idle one
 * at a given position. InitAwake fills the pool and must run before Play, since the list starts
 * empty. A pooled effect counts as idle while its object is inactive.
 */
using System;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace Belvovia
{
    public class TalentLevelUpEffectCollection : MonoBehaviour, InitializerAwake
    {
        static TalentLevelUpEffectCollection instance;
        public static TalentLevelUpEffectCollection Instance
        {
            get
            {
                // Searches the scene on access until an instance is found, then reuses the cached
                // one.
                if (!instance)
                    instance = FindObjectOfType<TalentLevelUpEffectCollection>();

                return instance;
            }
        }

        List<Effect> effect = new List<Effect>();

        public void InitAwake(Action callback)
        {
            // Only direct children are gathered, in hierarchy order. Initialize hides each one, so
            // all start idle.
            foreach (Transform child in transform)
            {
                effect.Add(child.GetComponent<Effect>());
                child.GetComponent<Effect>().Initialize();
            }
            if (callback != null)
                callback();
        }

        public void Play(float xx, float yy)
        {
            for (int i = 0; i < effect.Count; i++)
            {
                // An active effect is still animating. If every effect is active, this call shows
                // nothing.
                if (effect[i].gameObject.activeInHierarchy)
                    continue;

                effect[i].Play(xx, yy);
                break;
            }
        }
    }
}
