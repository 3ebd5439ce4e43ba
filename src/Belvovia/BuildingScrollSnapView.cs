/*
 * Uses DOTween to lift and shrink the building scroll view when the FSM's menu-section flag turns
 * on, and to restore it when the flag turns off.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UniRx;

namespace Belvovia
{
  public class BuildingScrollSnapView : MonoBehaviour, InitializerStart
  {
    Tween tweenMove;
    Tween tweenScale;
    Transform myTransform;

    public void InitStart(Action callback)
    {
      // Both subscriptions end when the game object is disabled.
      FSM.Instance.isMenuSection.TakeUntilDisable(gameObject).Where(x => x == true).Subscribe(_ => OpenMenu());
      FSM.Instance.isMenuSection.TakeUntilDisable(gameObject).Where(x => x == false).Subscribe(_ => CloseMenu());
      myTransform = transform;

      if (callback != null) callback();
    }

    void OpenMenu()
    {
      // Running tweens are killed first so that a quick toggle never leaves two tweens fighting
      // over position or scale.
      if (tweenMove != null) tweenMove.Kill();
      if (tweenScale != null) tweenScale.Kill();
      tweenMove = myTransform.DOLocalMoveY(480, .3f);
      tweenScale = myTransform.DOScale(.5f, .5f);
    }

    void CloseMenu()
    {
      if (tweenMove != null) tweenMove.Kill();
      if (tweenScale != null) tweenScale.Kill();
      tweenMove = myTransform.DOLocalMoveY(0, .2f);
      tweenScale = myTransform.DOScale(1f, .5f);
    }
  }
}
