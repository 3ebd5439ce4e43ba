/*
 * Connects FSM reactive state to the bottom menu. While isMenuSection is true the menu opens with
 * the swipe-in sound, and when it is false it closes with the swipe-out sound. Each change of
 * buildingNumber shifts the page container sideways by 1125 units per page of difference. The
 * subscriptions are added to a CompositeDisposable that OnEnable creates and OnDisable disposes,
 * so InitStart must run after OnEnable. After a disable and re-enable, the subscriptions stay gone
 * until InitStart runs again.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

namespace Belvovia {
	public class MenuScrollSnap : MonoBehaviour, InitializerStart { 
        public MenuScrollSnapView view;
        /// <summary>
        /// Taken from view.container in InitStart; ChangePage moves it.
        /// </summary>
        private RectTransform _rectTransform;
	    private CompositeDisposable disposables;
        public RectTransform Container;
        private float scrollTime;
        [Header("Audio")]
        public AudioClip SwipeIn;
        public AudioClip SwipeOut;

        private static MenuScrollSnap instance;
        public static MenuScrollSnap Instance {
             get {
                if(!instance) {
                    instance = FindObjectOfType<MenuScrollSnap>();
                }
             return instance;
            }
        }

        private FSM FSM {
            get { return FSM.Instance; }
        }
        
		private void OnEnable(){
			// A fresh container is needed on each enable, because a disposed CompositeDisposable
			// disposes anything added to it at once.
			disposables = new CompositeDisposable();
		}
     
		private void OnDisable(){
			if (!disposables.IsDisposed){
				disposables.Dispose();
			}
		}
        
        public int previousBuildingNumber = 3;
        public void InitStart(Action callback)
        {
            _rectTransform = view.container;
            view.Initialize();

            FSM.isMenuSection.
            Where(x => {
                bool isOpened = true;
                return x == isOpened;
            }).
            Subscribe(_ => {
                view.OpenMenu();
                SoundEffect.Instance.PlaySound (SwipeIn);
            }).
            AddTo(disposables);

            FSM.isMenuSection.
            Where(x => !x).
            Subscribe(_ => {
                view.CloseMenu();
                SoundEffect.Instance.PlaySound (SwipeOut);
            }).
            AddTo(disposables);

            // The page index passed in is not used; ChangePage reads the old and new page from FSM
            // instead.
            FSM.buildingNumber.Subscribe(order => {
                ChangePage(order);
                
            }).AddTo(disposables);

            if(callback != null)
                callback();
        }
        /// <summary>
        /// Moves the container by the gap between FSM.previousBuildingNumber and the current
        /// buildingNumber, 1125 units per page. For example, going from 3 to 1 adds 2250 to both x
        /// offsets, and going from 1 to 4 subtracts 3375. Equal values leave the container alone.
        /// </summary>
        private void ChangePage(int order)
        {
            RectTransform _containerRect = new RectTransform();
            // From here _containerRect refers to the same object as _rectTransform, so the writes
            // below land on the container itself.
            _containerRect = _rectTransform;
            if(FSM.previousBuildingNumber > FSM.buildingNumber.Value)
            {
                int differenceLocation = FSM.previousBuildingNumber - FSM.buildingNumber.Value;
                _containerRect.offsetMin += new Vector2(1125f*differenceLocation,0f);
                _containerRect.offsetMax += new Vector2(1125f*differenceLocation,0f);
                _rectTransform.offsetMin = _containerRect.offsetMin;
                _rectTransform.offsetMax = _containerRect.offsetMax;
            }
            else if(FSM.previousBuildingNumber < FSM.buildingNumber.Value)
            {
                int differenceLocation = FSM.buildingNumber.Value - FSM.previousBuildingNumber;
                _containerRect.offsetMin -= new Vector2(1125f*differenceLocation,0f);
                _containerRect.offsetMax -= new Vector2(1125f*differenceLocation,0f);
                _rectTransform.offsetMin = _containerRect.offsetMin;
                _rectTransform.offsetMax = _containerRect.offsetMax;
            }
        }
	}
}
