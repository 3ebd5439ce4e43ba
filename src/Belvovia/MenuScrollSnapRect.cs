using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Belvovia
{
    /// <summary>
    /// Page-snapping scroll rect for the main menu that reports to BuildingScrollSnapRect and FSM.
    /// Each frame, Update passes the previous and current horizontal normalized position to
    /// BuildingScrollSnapRect.OnChangeValue.
    /// </summary>
    public class MenuScrollSnapRect : ScrollSnapRect {
        private FSM FSM {
            get { return FSM.Instance; }
        }
        private float previousPos;
        public BuildingScrollSnapRect buildingSnap;
        protected override void Update()
        {
            base.Update();
            BuildingScrollSnapRect.OnChangeValue(previousPos, _scrollRectComponent.normalizedPosition.x);
            previousPos = _scrollRectComponent.normalizedPosition.x;
        }

        public override void LerpToPage (int aPageIndex)
        {
            // Page changes are ignored entirely during the three tutorial statuses.
            if(PlayerPersistence.Instance.gameStatus != GameStatus.TUTORIAL &&  PlayerPersistence.Instance.gameStatus != GameStatus.TUTORIALEVOLVE &&  PlayerPersistence.Instance.gameStatus != GameStatus.TUTORIALSECONDEVOLVE)
            {
                buildingSnap.LerpToPage(aPageIndex);

                // FSM.previousBuildingNumber is stored before buildingNumber changes, so the
                // buildingNumber subscriber sees the old page when it reacts. Only pages 0 to 5
                // update FSM, and re-selecting the current page does not fire the subscriber.
                if(aPageIndex >= 0 && aPageIndex <=5){

                    FSM.previousBuildingNumber = _currentPage;
                    if(_currentPage != aPageIndex)
                        FSM.buildingNumber.Value = aPageIndex;
                }
                base.LerpToPage(aPageIndex);
            }
        }

        /// <summary>
        /// Hands the end of the lerp to FSM.DoneLerping instead of the base behaviour.
        /// </summary>
        protected override void DoneLerping()
        {  
            FSM.DoneLerping();
        }

        protected override void SetPageSelection(int aPageIndex)
        {
            // Reports the old and new page before the base selection updates
            // _previousPageSelectionIndex.
            BuildingScrollSnapRect.OnChangePage(_previousPageSelectionIndex,aPageIndex);
            base.SetPageSelection(aPageIndex);
            
        }
    }
}
