/*
 * Holds the panel that groups the studio badges. It activates the panel, keeps the animator off
 * until it is needed, and switches the grid row height between an expanded value and a collapsed
 * value.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Belvovia {
  public class CircleView : MonoBehaviour {
    public Transform itemViewList;
    private GridLayoutGroup gridLayout;
    public Animator anim;
    public bool isExpand;

    private Coroutine coroutine;
    public Button expandButton;
    public CompositeDisposable disposable;

    StudioPresenter studioPresenter {
      get {
        return StudioPresenter.Instance;
      }
    }

    public void Initialize () {
      gameObject.SetActive (true);
      anim.enabled = false;
      disposable = new CompositeDisposable ();
    }

    void OnDisable () {
      if (disposable != null && !disposable.IsDisposed) {
        // Clear disposes the current subscriptions but leaves the container usable, so new ones
        // can be added after the panel is enabled again.
        disposable.Clear();
      }
    }

    public void DoneExpand () {
      // Sets the row height to 139 and keeps the width. DoneLimit does the same with 20. Each then
      // stops the animator.
      gridLayout.cellSize = new Vector2 (gridLayout.cellSize.x, 139);
      anim.enabled = false;
    }

    public void DoneLimit () {
      gridLayout.cellSize = new Vector2 (gridLayout.cellSize.x, 20);
      anim.enabled = false;
    }
  }

}
