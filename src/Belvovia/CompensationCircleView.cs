/*
 * A button that opens the compensation popup; CheckAvailbility hides it unless a temporary gem
 * amount is stored and the finish key does not yet exist.
 */
using UnityEngine;

namespace Belvovia
{
    public class CompensationCircleView : MonoBehaviour
    {
        public static CompensationCircleView Instance;

        const string compensateTempGem = "compensate/tempGem"; //for temporary store amount compensation
        const string compensateKey = "compensate/finish";

        void Awake()
        {
            Instance = this;
        }
        
        public void CheckAvailbility()
        {
            // Either condition hides the object, and nothing in this class shows it again.
            if (!Persistence.Exists(compensateTempGem) || Persistence.Exists(compensateKey))
            {
                gameObject.SetActive(false);
            }            
        }

        public void OnPressed()
        {
            FSM.Instance.PushState(FSM.Instance.statePopupCompensation, TransitionType.PopUp);
        }
    }    
}
