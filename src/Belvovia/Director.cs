/*
 * Animates the director in reaction to taps and to the building scroll. It subscribes in OnEnable
 * and unsubscribes in OnDisable, so a disabled director gets no events. GoIntoScene moves it in
 * from x -70 to 0 over one second, playing "action" and then switching to "idle".
 */
using UnityEngine;
using UniRx;
using DG.Tweening;
using Spine.Unity;

namespace Belvovia
{
    public class Director : MonoBehaviour
    {
        public SkeletonAnimation anim;

        [Header("Audio Sound")]
        public AudioClip DirectorMove;

        void OnEnable()
        {
            TapAnywherePresenter.onTapE += Action;
            BuildingScrollSnapRect.onChangeValueE += Walk;
        }

        void OnDisable()
        {
            TapAnywherePresenter.onTapE -= Action;
            BuildingScrollSnapRect.onChangeValueE -= Walk;
        }

        public void GoIntoScene()
        {
            this.transform.localPosition = new Vector3(-70f, transform.localPosition.y, transform.localPosition.z);
            this.gameObject.SetActive(true);
            anim.state.SetAnimation(0, "action", true);

            this.transform.DOLocalMoveX(0, 1).OnComplete(() =>
            {
                anim.state.SetAnimation(0, "idle", true);
            });
        }

        public void Action()
        {
            bool isAction = false;
            // Taps animate it only in three building states, each with its own condition on other
            // presenters. An "action" is never started while it is walking.
            if (FSM.Instance.buildingNumber.Value == 3 && TapEffectCollection.Instance.studioProgressingCount > 0)
                isAction = true;
            else if (FSM.Instance.buildingNumber.Value == 2 && !TalentTablePresenter.Instance.canOpenMenu && StoreTablePresenter.Instance.fingerofTime)
                isAction = true;
            else if(FSM.Instance.buildingNumber.Value == 5 && !TVShowTablePresenter.Instance.canOpenMenu && StoreTablePresenter.Instance.fingerofTime)
                isAction = true;

            if (isAction && anim.AnimationName != "move")
            {
                anim.state.SetAnimation(0, "action", true);
                anim.state.AddAnimation(0, "idle", true, 0);
            }
        }

        public void Walk(float previous, float next)
        {
            // Changes smaller than 0.00001 that are not exactly zero are ignored, so scroll jitter
            // neither starts nor stops the walk.
            if (Mathf.Abs(previous - next) < 0.00001f && previous != next)
                return;
            // Speed grows with scroll delta. Example: a change of 0.01 gives 0.01 * 300 + 1 = 4.
            // Equal values reset speed to 1.
            if (previous != next)
                anim.timeScale = Mathf.Abs(previous - next) * 300 + 1;
            else if (anim.AnimationName == "move" && previous == next)
                anim.timeScale = 1;

            if (anim.AnimationName != "move" && previous != next)
                anim.state.SetAnimation(0, "move", true);
            else if (anim.AnimationName == "move" && previous == next)
                anim.state.SetAnimation(0, "idle", true);

            // Scrolling toward smaller values faces it left with x scale -1, larger values face it
            // right. Only exact scales of 1 or -1 are flipped.
            if(transform.localScale.x==1 && previous > next)
                transform.localScale = new Vector3(-1,1,1);
            else if(transform.localScale.x==-1 && previous < next)
                transform.localScale = new Vector3(1,1,1);
        }
    }
}
