/*
 * Shows or hides the research building's menu by toggling its GameObject, as ResearchPresenter
 * decides.
 */
using Bedivere.FSM;
using DG.Tweening;
using MovementEffects;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using I2.Loc;

namespace Belvovia
{
    public class ResearchMenuView : MonoBehaviour
    {
        void Start()
        {

        }

        public void Open()
        {
            gameObject.SetActive(true);
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
