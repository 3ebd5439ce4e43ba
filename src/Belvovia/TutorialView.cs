/*
 * Hides every direct child of each transform in tutorialGameObject, leaving the listed transforms
 * themselves active.
 */
using UnityEngine;

namespace Belvovia
{
    public class TutorialView : MonoBehaviour
    {
        public Transform[] tutorialGameObject;


        public void BackToDefault()
        {
            for (var j = 0; j < tutorialGameObject.Length; j++)
            {
                var element = tutorialGameObject[j];
                for (var i = 0; i < tutorialGameObject[j].childCount; i++) element.GetChild(i).gameObject.SetActive(false);
            }
        }
    }
}
