/*
 * Shows a studio's round status badge while that studio is in progress or finished, and hides it
 * for any other status. Initialize subscribes to the menu-section flag, the studio's status, its
 * progress and its icon, and adds every subscription to studio.disposablesProgressing so that one
 * disposal ends them all. While in PROGRESS the badge also listens to the global tap event and
 * flashes the ring colour through PlayAnimation and the Delaytap coroutine.
 */
using System.Collections;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia {
  public class CircleItemView : MonoBehaviour {
    public Studio studio;
    public Button button;
    public Image icon, progressCircle;
    public CircleItemViewNotifView innerNotif;
    public Color TapColor, defaultColor;

    public Vector2 OpenMenuPos;
    private Vector3 CloseMenuPos;
    private Coroutine coroutine;
    public Animator anim;

    StudioPresenter studioPresenter {
      get {
        return StudioPresenter.Instance;
      }
    }

    public void Initialize () {
      // Stores the starting local position before any tween can move the badge.
      CloseMenuPos = transform.localPosition;

      // The badge is drawn at double scale while the menu section is open and at normal scale
      // otherwise, tweened over 0.4 seconds.
      FSM.Instance.isMenuSection
        .Where (x => !x)
        .Subscribe (_ => {
          transform.DOScale (1f, .4f);
        })
        .AddTo (studio.disposablesProgressing);

      FSM.Instance.isMenuSection
        .Where (x => x == true)
        .Subscribe (_ => {
          transform.DOScale (2f, .4f);
        })
        .AddTo (studio.disposablesProgressing);

      innerNotif.Initialize ();
      // Stays hidden until the status stream reports PROGRESS or FINISH.
      gameObject.SetActive (false);
      studio.status
        .Where (status => status == StudioStatus.PROGRESS)
        .Subscribe (status => {
          anim.Play ("Idle");
          // Tap flashes apply only while the studio is in progress; the FINISH branch and the
          // other-status branch both remove this handler.
          TapAnywherePresenter.onTapE += PlayAnimation;

          gameObject.SetActive (true);
          // Entering PROGRESS and entering FINISH each add one to the shared ProgressCount.
          studioPresenter.ProgressCount.Value++;
        })
        .AddTo (studio.disposablesProgressing);
      studio.status
        .Where (status => status == StudioStatus.FINISH)
        .Subscribe (status => {
          TapAnywherePresenter.onTapE -= PlayAnimation;
          anim.Play ("action");
          gameObject.SetActive (true);
          studioPresenter.ProgressCount.Value++;
        })
        .AddTo (studio.disposablesProgressing);
      studio.status
        .Where (status => status != StudioStatus.PROGRESS && status != StudioStatus.FINISH)
        .Subscribe (status => {
          TapAnywherePresenter.onTapE -= PlayAnimation;
          gameObject.SetActive (false);
        })
        .AddTo (studio.disposablesProgressing);

      studio.durationProgress
        .Subscribe (progress => {
          // The fill is recomputed from the current durationTime each time progress changes.
          CalculateProgressBar (progress, studio.durationTime.Value);
        })
        .AddTo (studio.disposablesProgressing);

      studio.icon
        .Subscribe (i => {
          icon.sprite = i;
        })
        .AddTo (studio.disposablesProgressing);
    }

    public void CalculateProgressBar (float progress, float time) {
      // Fill is the fraction of the duration that has passed, for example 3 out of 12 gives 0.25.
      progressCircle.fillAmount = progress / time;
    }

    public void PlayAnimation () {
      // Flashing happens only when building number 3 is selected.
      if (FSM.Instance.buildingNumber.Value == 3) {
        // Stopping the pending coroutine restarts the 0.5 second timer, so the colour resets half
        // a second after the last tap.
        if (coroutine != null) {
          StopCoroutine (coroutine);
        }
        progressCircle.color = TapColor;
        coroutine = StartCoroutine (Delaytap());
      }
    }

    IEnumerator Delaytap () {
      yield return new WaitForSeconds (0.5f);
      progressCircle.color = defaultColor;
    }
  }
}
