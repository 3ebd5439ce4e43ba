/*
 * Runs the talent rebirth confirmation as a small FSM popup state whose custom data is the Talent
 * to disband. OnEnter casts that data, opens the view with it and opens the shared chrome. Confirm
 * disbands the talent, spawns the rebirth star reward at the confirm button and clears into a
 * building state. Cancel only pops the popup.
 */
using System;

//UniRx
using UniRx;
using UnityEngine;

//Bedivere
using Bedivere.DelayedFunction;
using Bedivere.FSM;

using Belvovia.Bonus;

namespace Belvovia.PopUp
{
    public class RebirthPopUpPresenter : PopUpSmallPresenter, InitializerAwake
    {
        public RebirthPopUpView view;
        public Talent talent;

        //Singletone
        private static RebirthPopUpPresenter instance;
        public static RebirthPopUpPresenter Instance
        {
            get
            {
                if (!instance)
                    instance = FindObjectOfType<RebirthPopUpPresenter>();
                return instance;
            }
        }

        public void InitAwake(Action callback)
        {
            view.Initialize();
            if (callback != null)
                callback();
        }

        public override void OnEnter(IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
        {
            base.OnEnter(previous, customData, cause, type);
            // customData must be a Talent; with any other value the as-cast gives null, and
            // view.Open then reads talent.model from it.
            talent = customData as Talent;
            view.Open(talent);

            defaultThings.Open();
        }

        public override void OnExit(TransitionCause cause, TransitionType type)
        {
            base.OnExit(cause, type);
            if (this.disposables.Count > 0)
            {
                this.disposables.Clear();
            }
            view.Close();
        }

        public void Confirm()
        {
            talent.Disband();
            // The star count comes from Database.World.rebirthStarReward and spawns at the confirm
            // button's position.
            BonusPresenter.Instance.AppearBonusStar(Database.World.rebirthStarReward, ItemTypes.TALENT, "DISBAND", view.ConfirmBtn.transform.position);
            // Clears the state stack into building state index 2 instead of popping back to the
            // previous state.
            FSM.Instance.GoToClearState(FSM.Instance.stateBuilding[2], TransitionType.Building, null);
        }

        public void Cancel()
        {
            FSM.Instance.PopState(TransitionType.PopUp, null);
        }
    }
}
