using UniRx;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Belvovia {
  public class CircleView : MonoBehaviour {
    public Transform itemViewList;
    private GridLayoutGroup grup;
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
        disposable.Clear();
      }
    }

    public void DoneExpand () {
      grup.cellSize = new Vector2 (grup.cellSize.x, 139);
      anim.enabled = false;
    }

    public void DoneLimit () {
      grup.cellSize = new Vector2 (grup.cellSize.x, 20);
      anim.enabled = false;
    }
  }

}
