/*
 * FSM state in which the player picks the cast for a movie. On a Building or PopUp entry it sets
 * maxCastChosen from the chosen studio's unlocked slots, opens the view, wires the back and next
 * buttons and resets castCounter. It then reopens or creates one Cast per talent and shows a
 * redirect panel when no talent is free. Cast.Choose calls back into Choose, CastSound and
 * NextObject. The casts list outlives each visit and entries are reused by index.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Syralia.FSM;

namespace Belvovia
{

    using UniRx;
    public class SelectCastPresenter : MonoBehaviour, IBFSMState, InitializerAwake
    {
        public SecondSlotTalentTutorialPresenter secondTalentTutorialPres;
        public MakeMovieTutorialPresenter        makeMovieTutorPres;
        [HideInInspector]
        public List<Cast> casts = new List<Cast>();
        /// <summary>
        /// Overwritten by CheckMaxChosen on every entry.
        /// </summary>
        public int maxCastChosen = 1;

        public SelectCastView view;
        public Transform      itemViewList;
        CompositeDisposable disposables;

        static SelectCastPresenter instance;
        public static SelectCastPresenter Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(SelectCastPresenter)) as SelectCastPresenter;
                }
                return instance;
            }
        }

        /// <summary>
        /// 3×3 table built in InitAwake. Row 0 gets the director levels that unlock talent slots 2
        /// and 3.
        /// </summary>
        int[,] unlockSlotLevel;

        FSM FSM
        {
            get { return Belvovia.FSM.Instance; }
        }
        StudioPresenter studioPresenter
        {
            get { return StudioPresenter.Instance; }
        }
        TalentTablePresenter talentTablePresenter
        {
            get { return TalentTablePresenter.Instance; }
        }

        /// <summary>
        /// Equals the number of picks: Cast.Choose increments it through CastSound and decrements
        /// it on removal. It also indexes AudioHash.
        /// </summary>
        public int castCounter;
    
        /// <summary>
        /// Keys "0", "1" and "2" map to the three pick clips.
        /// </summary>
        Hashtable AudioHash;
        [Header("Audio Clip")]
        public AudioClip selectCast1;
        public AudioClip selectCast2;
        public AudioClip selectCast3;
    
        public void InitAwake(System.Action callback)
        {
            disposables = new CompositeDisposable();

            unlockSlotLevel = new int[3,3] { 
                { 1, 0, 0}, 
                { 1, 1, 1 }, 
                { 1,1,1 } };

            // Database.DirectorLevel needs an entry with each of these unlock texts: Array.Find
            // returns null when nothing matches, and .level is read from the result.
            unlockSlotLevel[0,1] = System.Array.Find(Database.DirectorLevel.ToArray(), (l) => l.unlocks == "Talent Slot 2").level;
            unlockSlotLevel[0,2] = System.Array.Find(Database.DirectorLevel.ToArray(), (l) => l.unlocks == "Talent Slot 3").level;

            AudioHash = new Hashtable();
            AudioHash.Add( "0", selectCast1);
            AudioHash.Add( "1", selectCast2);
            AudioHash.Add( "2", selectCast3);
            view.Initialize();
            if (callback != null)
            {
                callback();
            }
        }

        #region Initializer
        void OnDisable()
        {
            if (disposables != null && !disposables.IsDisposed)
            {
                disposables.Dispose();
            }
        }
        #endregion

        #region Initialize and Redirect
        /// <summary>
        /// Reuses entries by index. With 3 casts and 5 talents, entries 0–2 are reopened and
        /// talents 3 and 4 get new entries. With 5 casts and 3 talents, entries 3 and 4 are closed.
        /// </summary>
        void Initialize()
        {
            // Starts every visit with no picks, which matches each Cast.Open resetting isChecked
            // to false.
            studioPresenter.castChosen.Clear();
            var talents = talentTablePresenter.talents;
            var maxLength = talents.Count > casts.Count ? talents.Count : casts.Count;

            for (int i = 0; i < maxLength; i++)
            {
                if (i < casts.Count)
                {
                    if (i >= talents.Count)
                    {
                        casts[i].Close();
                    }
                    else{
                        casts[i].Open(talents[i]);
                    }
                }
                else if(talents[i].status.Value != TalentStatus.AVAILABLE)
                {
                    var itemView = Utility.InstantiateItemView<CastItemView>("Cast");
                    var cast     = Utility.InstantiateCast(itemView, this.transform);
                    casts.Add(cast);
                    view.AddView(itemView, cast, talents[i]);
                    cast.Open(talents[i]);
                }
            }
        }

        /// <summary>
        /// Shows the redirect panel when no entry is available, including when casts is empty;
        /// otherwise hides it.
        /// </summary>
        void InitializeRedirect()
        {
            var temp = true;
            for(int i = 0; i < casts.Count; i++)
            {
                if (casts[i].IsAvailable)
                {
                    temp = false;
                    break;
                }
            }
            if (temp)    //Go to Studio Casting
            {
                view.OpenRedirect();
                view.redirectBtn.OnClickAsObservable()
                    .Subscribe(_ =>
                    {
                        // The redirect button scrolls to building index 2.
                        BuildingScrollSnap.Instance.GotoBuilding(2);
                    })
                    .AddTo(disposables);
                return;
            }
            view.CloseRedirect();       //Go to SelectCast
        }
        #endregion

        #region IBFSM
        public void OnEnter(IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
        {
            if(type == TransitionType.Building || type == TransitionType.PopUp)
            {
                // Must run before ChangeCast so that the title shows the correct maximum.
                CheckMaxChosen();
                view.Open();
                view.ChangeCast(0, maxCastChosen);
                view.previousBtn.OnClickAsObservable()
                   .Subscribe(_ =>
                   {
                       FSM.PopState(TransitionType.Building);
                   })
                   .AddTo(disposables);

                // Clicks on next are filtered out while nothing is chosen.
                view.nextBtn.OnClickAsObservable()
                    .Where(v => studioPresenter.castChosen.Count > 0)
                    .Subscribe(_ =>
                    {
                        FSM.PushState(FSM.stateMakingMovie, TransitionType.Building);
                    })
                    .AddTo(disposables);

                // Reset before entries are opened, so the first pick of this visit plays the first
                // clip.
                castCounter = 0;

                Initialize();
                InitializeRedirect();

            }
        }

        public void OnExit(TransitionCause cause, TransitionType type)
        {

            // The view is closed only for a Building exit, while PopUp keeps it visible. Both
            // kinds drop the button subscriptions and close every Cast.
            if (type == TransitionType.Building|| type == TransitionType.PopUp)
            {
                if(type == TransitionType.Building)
                {
                    view.Close();
                }
                if (disposables.Count > 0)
                {
                    disposables.Clear();
                }
                for(int i = 0; i< casts.Count; i++)
                {
                    casts[i].Close();
                }
            }
        }
        #endregion

        /// <summary>
        /// Redraws the "count/max" title and then each entry's order number from the current
        /// castChosen.
        /// </summary>
        public void Choose()
        {
            view.ChangeCast(studioPresenter.castChosen.Count, maxCastChosen);
            for (int i = 0; i < casts.Count; i++)
            {
                casts[i].RefreshOrder();
            }
        }

        public void CastSound()
        {
            // Because castCounter equals the number of picks and the cap is at most 3, the key
            // read here stays within "0" to "2".
            SoundEffect.Instance.PlaySound((AudioClip)AudioHash[castCounter.ToString()]);
            castCounter++;
     
        }

        /// <summary>
        /// Counts the chosen studio's unlocked slots among its three. For example, unlocked,
        /// unlocked, locked gives 2, which also asks the second-slot tutorial to check whether it
        /// should run.
        /// </summary>
        public void CheckMaxChosen()
        {
            maxCastChosen= 0;
            for(int i = 0; i < 3; i ++){
                if(UnlockPersistence.UnlockSlot[studioPresenter.studioChosen.studioNumber, i])
                {
                    maxCastChosen += 1;
                }
            }
            if(maxCastChosen == 2)
            {
                secondTalentTutorialPres.CheckTutorial();
            }
        }

        public void NextObject(bool show)
        {
            view.NextObject(show);
        }
        
        public MakeMovieTutorialPresenter movieTutor;
    }
}
