/*
 * Slides a close button up into view while the FSM's menu section is open and back down when it
 * closes. Clicking the button sets the menu-section flag to false, which triggers Close here and
 * in every other menu listener.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Belvovia
{
  public class CloseMenuIcon : MonoBehaviour, InitializerStart
  {
    public Button button;
    RectTransform myTransform;

    Tween tween;

    FSM FSM { get { return Belvovia.FSM.Instance; } }

    public void InitStart(Action callback)
    {
      FSM.isMenuSection.Where(x => x == true).Subscribe(_ => Open());
      FSM.isMenuSection.Where(x => x == false).Subscribe(_ => Close());
      button.OnClickAsObservable().Subscribe(_ => FSM.isMenuSection.Value = false);
      myTransform = transform.GetComponent<RectTransform>();

      if (callback != null) callback();
    }

    void Open()
    {
      // Killing the previous tween lets the newest state win when the flag flips mid-animation.
      if (tween != null) tween.Kill();
      tween = myTransform.DOAnchorPosY(105f, .5f);
    }

    void Close()
    {
      if (tween != null) tween.Kill();
      tween = myTransform.DOAnchorPosY(0, .3f);
    }

  }
}
