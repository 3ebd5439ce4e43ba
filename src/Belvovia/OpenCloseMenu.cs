/*
 * Lets a button toggle FSM.isMenuSection, which MenuScrollSnap watches to open or close the menu.
 * TakeUntilDisable ends the click subscription when the GameObject is disabled, and only InitStart
 * creates it.
 */
using System;
using Belvovia;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Belvovia {
    public class OpenCloseMenu : MonoBehaviour, InitializerStart
    {
        public Button OpenCloseButton;
        /// <summary>
        /// When true, toggling is blocked while any of the first three studios is in progress or
        /// finished.
        /// </summary>
        public bool Studio = false;
        private FSM FSM {
            get { return FSM.Instance; }
        }

        private SelectStudioPresenter studioPresenter {
            get { return SelectStudioPresenter.Instance;}
        }
        
        public void InitStart(Action callback)
        {
            OpenCloseButton.OnClickAsObservable().TakeUntilDisable(gameObject).Subscribe(_ => ToggleMenuSection());
            if(callback != null)
                callback();
        }

        private void ToggleMenuSection() {
            
            if(Studio == true)
            {
                // Reads studios[0] to studios[2] directly, so at least three studios must exist.
                if(studioPresenter.studios[0].status.Value != StudioStatus.PROGRESS && studioPresenter.studios[1].status.Value != StudioStatus.PROGRESS && studioPresenter.studios[2].status.Value != StudioStatus.PROGRESS && studioPresenter.studios[0].status.Value != StudioStatus.FINISH && studioPresenter.studios[1].status.Value != StudioStatus.FINISH && studioPresenter.studios[2].status.Value != StudioStatus.FINISH)
                FSM.isMenuSection.Value = !FSM.isMenuSection.Value;
            }
            else
                FSM.isMenuSection.Value = !FSM.isMenuSection.Value;
        }
    }
}
