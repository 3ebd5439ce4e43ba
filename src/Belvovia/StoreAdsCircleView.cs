/*
 * Drives a circular countdown: each TimeManager tick adds elapsed time to progress, and a
 * subscription turns progress into a fill that empties from full to zero, closing the circle when
 * it runs out. The duration is the itemNumber of the store row "store_00". Open and Close must be
 * paired, since each adjusts StudioPresenter's ProgressCount and the tick handler.
 */
using DG.Tweening;
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia
{
    public class StoreAdsCircleView : MonoBehaviour, InitializerAwake
    {
        private CompositeDisposable disposable;

        public Image progressCircle;
        private float time;

        public FloatReactiveProperty progress = new FloatReactiveProperty(0);

        public void InitAwake(Action callback)
        {
            Initialize();
            if (callback != null) { callback.Invoke(); }
        }


        public void Initialize()
        {
            disposable = new CompositeDisposable();
            gameObject.SetActive(false);
            time = Array.Find<StoreModel>(Database.Store.ToArray(), w => w.G2U_ID == "store_00").itemNumber;

            progress.Where(w => w > 0).Subscribe(w => CalculateProgressbar(w, time)).AddTo(disposable);
        }

        public void Open()
        {
            disposable.Clear();
            progress.Where(w => w > 0).Subscribe(w => CalculateProgressbar(w, time)).AddTo(disposable);
            TimeManager.onTickE += Progressing;
            StudioPresenter.Instance.ProgressCount.Value++;
            gameObject.SetActive(true);
        }

        public void Close()
        {
            disposable.Clear();
            TimeManager.onTickE -= Progressing;
            StudioPresenter.Instance.ProgressCount.Value--;
            // Resetting to 0 does not redraw, because the subscription is already cleared and the
            // filter passes only values above 0.
            progress.Value = 0;
            gameObject.SetActive(false);
        }

        public void CalculateProgressbar(float progress, float time)
        {
            // Example: with time 30 and progress 15 the fill is 0.5; at 30 or more it reaches 0
            // and Close runs.
            progressCircle.fillAmount = 1 - (progress / time);
            if (progressCircle.fillAmount <= 0)
            {
                Close();
            }
        }

        public void Progressing(float deltaTime)
        {
            progress.Value += deltaTime;
        }
    }
}
