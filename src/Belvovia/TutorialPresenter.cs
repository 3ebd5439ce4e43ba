/*
 * Shared tutorial settings reached through the lazily found Instance: text speed and hint delays,
 * the line sound, and speaker icons looked up per line.
 */
using System;
using UnityEngine;

namespace Belvovia
{
    public class TutorialPresenter : MonoBehaviour
    {
        public TutorialView view;

        public float delayHand;
        public float delaySkip;

        public float textSpeed;

        public AudioClip swipeClip;

        private static TutorialPresenter instance;

        private string endColor = "</color>";
        private string startColor = "<color=#3D3D3D00>";


        public void playTextSound()
        {
            SoundEffect.Instance.PlaySound(swipeClip);
        }

        public Sprite Icon(string id)
        {
            // Finds the Database.Tutorial row whose G2U_ID equals id and loads the icon named by
            // its Expression.
            var path = $"Icon/Tutorial/{Array.Find(Database.Tutorial.ToArray(), w => w.G2U_ID == id).Expression}";
            var sprite = Utility.GetIcon(path);
            return sprite;
        }

        public static TutorialPresenter Instance
        {
            get
            {
                // Searches the scene only while no live instance is cached.
                if (!instance) instance = FindObjectOfType<TutorialPresenter>();
                return instance;
            }
        }
    }
}
