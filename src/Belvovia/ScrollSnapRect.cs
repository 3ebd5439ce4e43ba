using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Belvovia
{
  // Pages a horizontal ScrollRect: one page per building, lerps to the page asked for (or the next one a swipe points
  // to), moves the page selection along and calls DoneLerping once it is there.
  public class ScrollSnapRect : MonoBehaviour, IBeginDragHandler, IEndDragHandler
  {
    public int startingPage = 3;
    public float decelerationRate = 10f;
    public float fastSwipeThresholdDistance = 100f;
    // The pages, by the names their unlock keys use ("director/unlock" + name).
    public string[] buildingName = { "Trophy", "Research", "Academy", "Studio", "Store", "TV Show" };

    protected ScrollRect _scrollRectComponent;
    protected int _currentPage;
    protected int _previousPageSelectionIndex = -1;

    bool _lerp;
    float _lerpTo;
    Vector2 _dragStart;

    int LastPage { get { return buildingName.Length - 1; } }

    void Start()
    {
      _scrollRectComponent = GetComponent<ScrollRect>();
      _currentPage = startingPage;
      _scrollRectComponent.normalizedPosition = new Vector2((float)startingPage / LastPage, _scrollRectComponent.normalizedPosition.y);
      SetPageSelection(startingPage);
    }

    protected virtual void Update()
    {
      if (!_lerp) return;

      Vector2 position = _scrollRectComponent.normalizedPosition;
      position.x += (_lerpTo - position.x) * Math.Min(decelerationRate * Time.deltaTime, 1f);
      _lerp = Math.Abs(_lerpTo - position.x) > 0.001f;
      if (!_lerp) position.x = _lerpTo;
      _scrollRectComponent.normalizedPosition = position;

      int nearestPage = (int)Math.Round(position.x * LastPage);
      if (nearestPage != _previousPageSelectionIndex) SetPageSelection(nearestPage);
      if (!_lerp) DoneLerping();
    }

    public virtual void LerpToPage(int aPageIndex)
    {
      _currentPage = Mathf.Clamp(aPageIndex, 0, LastPage);
      _lerpTo = (float)_currentPage / LastPage;
      _lerp = true;
    }

    public void OnBeginDrag(PointerEventData aEventData)
    {
      _lerp = false;
      _dragStart = aEventData.position;
    }

    public void OnEndDrag(PointerEventData aEventData)
    {
      float moved = _dragStart.x - aEventData.position.x;
      LerpToPage(Math.Abs(moved) < fastSwipeThresholdDistance ? _currentPage : _currentPage + Math.Sign(moved));
    }

    protected virtual void DoneLerping()
    {
    }

    protected virtual void SetPageSelection(int aPageIndex)
    {
      _previousPageSelectionIndex = aPageIndex;
    }
  }
}
