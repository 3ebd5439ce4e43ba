/*
 * Specializes the snap rect for the building pages. Through static events it broadcasts the
 * horizontal scroll position every frame and announces page changes. It blocks page moves during
 * the tutorial states and sends moves toward locked buildings back to the current page. Page moves
 * update the FSM's building numbers, and the end of a lerp is forwarded to the FSM.
 */
using UnityEngine;

using UnityEngine.EventSystems;
using Belvovia;

namespace Belvovia
{
  public class BuildingScrollSnapRect : ScrollSnapRect
  {

    float previousPos;

    FSM FSM { get { return Belvovia.FSM.Instance; } }
    
    public delegate void ChangePage(int previous, int next);
    public static event ChangePage onChangePageE;
    public static void OnChangePage(int previous, int next)
    {
      if (onChangePageE != null) onChangePageE(previous, next);
    }

    public delegate void ChangeValue(float previousPos, float nextPos);
    public static event ChangeValue onChangeValueE;
    public static void OnChangeValue(float previousPos, float nextPos)
    {
      if (onChangeValueE != null) onChangeValueE(previousPos, nextPos);
    }

    protected override void Update()
    {
      base.Update();
      // Raised before previousPos is updated, so listeners get last frame's and this frame's
      // normalized x; on the first frame the previous value is 0.
      OnChangeValue(previousPos, _scrollRectComponent.normalizedPosition.x);
      previousPos = _scrollRectComponent.normalizedPosition.x;
    }

    public override void LerpToPage(int aPageIndex)
    {
      // In any of the three tutorial states the call returns without moving at all.
      if(PlayerPersistence.Instance.gameStatus != GameStatus.TUTORIAL 
        && PlayerPersistence.Instance.gameStatus != GameStatus.TUTORIALEVOLVE
        && PlayerPersistence.Instance.gameStatus !=  GameStatus.TUTORIALSECONDEVOLVE)
      {
               // Indices outside 0 to 5 skip the unlock check and go to the base call unchanged.
               if (aPageIndex < 0 || aPageIndex > 5)
        {
          
        }
        else
        {
          // A building counts as unlocked when its persistence key exists, and index 3 is always
          // allowed. For a locked index the target becomes the current page, so the rect settles
          // back where it was.
          if (!Persistence.Exists("director/unlock" + buildingName[aPageIndex]) && aPageIndex != 3)
          {
            aPageIndex = _currentPage;
          }
          FSM.previousBuildingNumber = _currentPage;

          if (_currentPage != aPageIndex)
          {
            FSM.buildingNumber.Value = aPageIndex;
          }

        }

        base.LerpToPage(aPageIndex);
      }
    }

    protected override void DoneLerping()
    {
      FSM.DoneLerping();
    }

    protected override void SetPageSelection(int aPageIndex)
    {
      // Raised before the base call, so listeners receive the selection index as it stands before
      // the base method runs.
      OnChangePage(_previousPageSelectionIndex, aPageIndex);
      base.SetPageSelection(aPageIndex);
    }
  }
}
