/*
 * Maps the Escape and Backspace keys, polled every frame, to a back action on the shared FSM
 * singleton. The branches are tried in priority order. An open director pop-up closes first.
 * Otherwise side panels and the listed pop-ups are popped, and the trophy and research pop-ups
 * jump to a building. Failing those, an open menu section is folded, and on a plain screen the
 * leave pop-up is pushed.
 */
using UniRx;
using UnityEngine;
using Belvovia.PopUp;
using Ixreria;

namespace Belvovia
{
    public class BackButton : MonoBehaviour
    {
        FSM FSM => FSM.Instance;

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Backspace))
            {
                // Checked before any FSM state, so a director pop-up shown over any screen is
                // dismissed without touching the state stack.
                if (DirectorPopUpPresenter.Instance.isOpen)
                {
                    DirectorPopUpPresenter.Instance.Close();
                }
                else if (FSM.current == FSM.statePanelProfile || FSM.current == FSM.statePanelSetting || FSM.current == FSM.statePanelEncyclopedia)
                {
                    FSM.PopState(TransitionType.SidePanel);
                }
                else if (FSM.current == FSM.statePopUpLaunching || FSM.current == FSM.statePopUpEvolve || FSM.current == FSM.statePopUpBuyConfirmation || FSM.current == FSM.statePopUpLeave || FSM.current == FSM.statePopUpWatchAds || FSM.current == FSM.statePopUpPrestige || FSM.current == FSM.statePopUpOfflineCoin || FSM.current == FSM.statePopUpPrestigeClaim || FSM.current == FSM.statePopUpMentorClaim || FSM.current == FSM.statePopUpRebirth || FSM.current == FSM.statePopUpBundle || FSM.current == FSM.statePopUpDisband || FSM.current == FSM.statePopupCompensation || FSM.current == FSM.statePopUpError || FSM.current == FSM.statePopUpUpdate )
                {
                    FSM.PopState(TransitionType.PopUp);
                }
                else if (FSM.current == FSM.statePopUpTrophy)
                {
                    // Instead of popping, clears the stack and shows building 0, the slot FSM
                    // fills with the trophy presenter.
                    FSM.GoToClearState(FSM.stateBuilding[0], TransitionType.Building, true);
                }
                else if (FSM.current == FSM.statePopUpResearch)
                {
                    // Building 1 holds the research presenter; when it is the selected building
                    // the stack is cleared back to it, otherwise the pop-up is simply popped.
                    if (FSM.buildingNumber.Value == 1)
                    {
                        FSM.GoToClearState(FSM.stateBuilding[1], TransitionType.Building);
                    }
                    else
                    {
                        FSM.PopState(TransitionType.PopUp);
                    }
                }
                else if (FSM.isMenuSection.Value)
                {
                    // Folding the menu uses up this key press, so a second press is needed to
                    // reach the leave pop-up.
                    FSM.isMenuSection.Value = false;
                }
                else if (FSM.current == FSM.statePopUpLeave)
                {
                    FSM.PopState(TransitionType.PopUp);
                }
                else
                {
                    // Fallback for a plain screen: asks before leaving instead of quitting
                    // directly.
                    FSM.PushState(FSM.statePopUpLeave, TransitionType.PopUp);
                }
            }
        }
    }
}
