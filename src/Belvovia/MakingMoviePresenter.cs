/*
 * Runs the cast-selection screen as an FSM state. On a Normal or PopUp entry it opens the view,
 * wires the back and make-movie buttons, and fills three cast slots from StudioPresenter's chosen
 * cast. Filled slots show their talent; unfilled ones show either the director level that unlocks
 * them or an empty slot. Button subscriptions live in a CompositeDisposable created in OnEnable,
 * cleared on exit and disposed in OnDisable, so OnEnable has to run before OnEnter.
 */
using System;
using System.Linq;

using UniRx;

using UnityEngine;
using UnityEngine.UI;
using Bedivere.FSM;

namespace Belvovia
{
    public class MakingMoviePresenter : MonoBehaviour, IBFSMState, InitializerStart
    {
        public MakingMovieView view;
        CompositeDisposable disposables;

        [Header("Audio Clip")]
        public AudioClip movieMakeSound;

        private Featuring[] featuring = new Featuring[3];

        private static MakingMoviePresenter instance;
        public static MakingMoviePresenter Instance
        {
            get
            {
                if (!instance)
                    instance = FindObjectOfType<MakingMoviePresenter>();
                return instance;
            }
        }

        private FSM FSM { get { return Belvovia.FSM.Instance; } }
        private StudioPresenter studioPresenter { get { return StudioPresenter.Instance; } }

        public void InitStart(Action callback)
        {
            view.Initialize();
            if (callback != null) { callback.Invoke(); }
        }

        void OnEnable()
        {
            disposables = new CompositeDisposable();
        }

        void OnDisable()
        {
            if (!disposables.IsDisposed)
                disposables.Dispose();
        }

        /// <summary>
        /// The first three children of this transform must carry Featuring components, matched by
        /// index to view.itemView.
        /// </summary>
        private void Initialize()
        {
            //initialize featuring list
            for (int i = 0; i <= 2; i++)
            {
                featuring[i] = transform.GetChild(i).GetComponent<Featuring>();
            }

            //checking talentslot array
            for (int i = 0; i <= 2; i++)
            {
                if (i < studioPresenter.castChosen.Count)
                {
                    featuring[i].Initialize(view.itemView[i], studioPresenter.castChosen[i]);
                    view.AddView(view.itemView[i], featuring[i], studioPresenter.castChosen[i]);
                    featuring[i].Open();
                }
                else
                {
                    featuring[i].Initialize(view.itemView[i], null);
                    view.AddView(view.itemView[i], featuring[i], null);
                    // Both unlock levels come from the director level rows whose unlocks text
                    // names the slot; index 0 has no such check and is never shown locked.
                    int level02 = Array.Find<DirectorLevelModel>(Database.DirectorLevel.ToArray(), (l => l.unlocks == "Talent Slot 2")).level;
                    int level03 = Array.Find<DirectorLevelModel>(Database.DirectorLevel.ToArray(), (l => l.unlocks == "Talent Slot 3")).level;

                    // Example: one talent chosen, TotalDirector 3, level02 5 and level03 8 gives
                    // index 1 locked showing 5 and index 2 locked showing 8; at TotalDirector 6
                    // index 1 turns empty while index 2 stays locked.
                    if (i == 1 && PlayerPersistence.Instance.TotalDirector.Value < level02)
                    {
                        featuring[i].Open(level02);
                    } else if (i == 2 && PlayerPersistence.Instance.TotalDirector.Value < level03)
                    {
                        featuring[i].Open(level03);
                    } else
                    {
                        featuring[i].OpenEmpty();
                    }
                
                }
            }
        
        }

        public void OnEnter(IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
        {
            if(type == TransitionType.Normal || type == TransitionType.PopUp)
            {
                view.Open();

                //add Listener		
                view.previousBtn.OnClickAsObservable().Subscribe(_ => 
                {
                    FSM.PopState(TransitionType.Building, null);
                }).AddTo(disposables);

                // Plays the sound, starts the movie through StudioPresenter, then pops three FSM
                // states in a row.
                view.nextBtn.OnClickAsObservable().Subscribe(_ =>
                {                
                    SoundEffect.Instance.PlaySound(movieMakeSound);
                    StartMakingMovie();
                    FSM.PopState(TransitionType.Building, null);
                    FSM.PopState(TransitionType.Building, null);
                    FSM.PopState(TransitionType.Building, null);
                }).AddTo(disposables);
            

                Initialize();
            }
        }

        public void OnExit(TransitionCause cause, TransitionType type)
        {
            // A PopUp exit leaves the view visible but still drops the button subscriptions; Clear
            // keeps the composite usable for the next OnEnter, unlike Dispose.
            if (type == TransitionType.Normal || type == TransitionType.PopUp)
            {
                if(type == TransitionType.Normal)
                {
                    view.Close();
                }

                if (disposables.Count > 0)
                {
                    disposables.Clear();
                }
            }
        }

        private void StartMakingMovie()
        {
            studioPresenter.StartMakingMovie();
        }
    }
}
