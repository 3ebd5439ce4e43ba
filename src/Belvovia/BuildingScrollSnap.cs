/*
 * Wires the six page-selection buttons to building navigation and keeps the shared FSM's
 * menu-section flag in step with those clicks. InitStart subscribes each button to GotoBuilding.
 * GotoBuilding first toggles the menu section and then asks the snap rect to lerp to that page.
 * While enabled, the component listens to the rect's page-change event so it can scale the old
 * page icon down and the new one up, and it relays parallax requests to static listeners. The
 * button subscriptions go into a CompositeDisposable created in OnEnable, so InitStart has to run
 * after OnEnable.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;

namespace Belvovia
{
  public class BuildingScrollSnap : MonoBehaviour, InitializerStart
  {
    public bool dragging;
    public BuildingScrollSnapView view;
    public BuildingScrollSnapRect rect;
    public PageSelectionView pageSelectionView;
    /// <summary>
    /// Created anew on every enable and disposed on disable; it holds the button click
    /// subscriptions.
    /// </summary>
    CompositeDisposable disposables;

    public delegate void MoveParallax(int page, float speed = .5f);
    public static event MoveParallax onParallax;

    FSM FSM { get { return Belvovia.FSM.Instance; } }

    public void ParallaxMove(int page, float speed = .5f)
    {
      if (onParallax != null) onParallax(page, speed);
    }

    private void OnEnable()
    {
      disposables = new CompositeDisposable();
      BuildingScrollSnapRect.onChangePageE += ScaleIcon; ;
    }
    private void OnDisable()
    {
      if (!disposables.IsDisposed)
      {
        disposables.Dispose();
      }
      BuildingScrollSnapRect.onChangePageE -= ScaleIcon; ;
    }

    public void InitStart(Action callback)
    {
      pageSelectionView.buttons[0].OnClickAsObservable()
        .Subscribe(_ => GotoBuilding(0))
        .AddTo(disposables);
      pageSelectionView.buttons[2].OnClickAsObservable()
        .Subscribe(_ => GotoBuilding(2))
        .AddTo(disposables);
      pageSelectionView.buttons[1].OnClickAsObservable()
        .Subscribe(_ => GotoBuilding(1))
        .AddTo(disposables);
      pageSelectionView.buttons[3].OnClickAsObservable()
        .Subscribe(_ => GotoBuilding(3))
        .AddTo(disposables);
      pageSelectionView.buttons[5].OnClickAsObservable()
        .Subscribe(_ => GotoBuilding(5))
        .AddTo(disposables);
      pageSelectionView.buttons[4].OnClickAsObservable()
        .Subscribe(_ => GotoBuilding(4))
        .AddTo(disposables);
      if (callback != null) callback();
    }


    /// <summary>
    /// Opens the menu when it is closed, and closes it only when it is already open on the same
    /// building. Example: with the menu open on building 2, clicking 2 closes it, while clicking 4
    /// leaves it open as the rect moves.
    /// </summary>
    private void MenuSection(int buildingNumber)
    {
      if(FSM.isMenuSection.Value && FSM.buildingNumber.Value == buildingNumber)
      {
        FSM.isMenuSection.Value = false;
      }
      else if (!FSM.isMenuSection.Value)
      {
        FSM.isMenuSection.Value = true;
      }
    }

    void ScaleIcon(int previous, int next)
    {
      // Nothing is scaled when the page did not change or when there is no earlier page (negative
      // index).
      if (previous == next || previous < 0)
      {
      }
      else
      {
        pageSelectionView.ScaleDown(previous);
        pageSelectionView.ScaleUp(next);
      }
    }

    public void GotoBuilding(int building)
    {
      MenuSection(building);
      rect.LerpToPage(building);

    }

    static BuildingScrollSnap instance;
    /// <summary>
    /// Looked up in the scene on first use and cached after that.
    /// </summary>
    public static BuildingScrollSnap Instance
    {
      get
      {
        if (!instance)
        {
          instance = FindObjectOfType<BuildingScrollSnap>();
        }
        return instance;
      }
    }
  }
}
