/*
 * FSM state in which the player picks a genre. InitStart creates the list, initializes the view
 * and builds one Genre with its item view for each saved opened genre. OnEnter opens the view and
 * every genre, which wires each genre's choose button, plus the back button; OnExit closes them
 * again. UnlockNewGenre adds an entry while the game runs and reopens every genre.
 */
using System.Collections.Generic;
using UnityEngine;
using Syralia.FSM;

namespace Belvovia
{
    using UniRx;
    public class SelectGenrePresenter : MonoBehaviour, IBFSMState, InitializerStart
    {
        [HideInInspector]
        public List<Genre> genres;

        public SelectGenreView view;
        CompositeDisposable disposables;

        static SelectGenrePresenter instance;
        public static SelectGenrePresenter Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType(typeof(SelectGenrePresenter)) as SelectGenrePresenter;
                }
                return instance;
            }
        }
        
        FSM FSM
        {
            get { return Belvovia.FSM.Instance; }
        }
        GenrePersistence genrePersistence
        {
            get {return GenrePersistence.Instance;}
        }
        /// <summary>
        /// Called by the start-up initializer; the callback runs once all genres are built.
        /// </summary>
        public void InitStart(System.Action callback)
        {
            genres = new List<Genre>();
            view.Initialize();
            Initialize(callback);
        }

        #region Initializer
        void OnEnable()
        {
            disposables = new CompositeDisposable();
        }
        void OnDisable()
        {
            if (!disposables.IsDisposed)
            {
                disposables.Dispose();
            }
        }
        #endregion

        public void Initialize(System.Action callback = null)
        { 
            // Only the list is emptied; any Genre objects already created are left as they are.
            genres.Clear();

            for (int i = 0; i < genrePersistence.savedOpenedGenre.Count; i++)
            {
                var itemView = Utility.InstantiateItemView<GenreItemView>("Genre");
                var genre    = Utility.InstantiateGenre(genrePersistence.savedOpenedGenre[i], itemView, this.transform);
                genres.Add(genre);
                view.AddView(itemView, genre);
            }
            if (callback != null)
            {
                callback();
            }
        }

        #region IBFSM
        public void OnEnter(IBFSMState previous, object customData, TransitionCause cause, TransitionType type)
        {
            if (type == TransitionType.Building || type == TransitionType.PopUp)
            {
                view.Open();

                // Each Genre.Open wires its own choose button, which stores the genre and pushes
                // the select cast state.
                for (int i = 0; i < genres.Count; i++)
                {
                    genres[i].Open();
                }
                view.previousBtn.OnClickAsObservable()
                    .Subscribe(_ =>
                    {
                        FSM.PopState(TransitionType.Building);
                    })
                    .AddTo(disposables);
            }
        }

        /// <summary>
        /// The view is closed only for a Building exit. In both cases every genre drops its button
        /// subscription before the presenter clears its own.
        /// </summary>
        public void OnExit(TransitionCause cause, TransitionType type)
        {
            if (type == TransitionType.Building || type == TransitionType.PopUp)
            {
                if (type == TransitionType.Building)
                {
                    view.Close();
                }
                for (int i = 0; i < genres.Count; i++)
                {
                    genres[i].Close(); ;
                }
                if (disposables.Count > 0)
                {
                    disposables.Clear();
                }
            }
        }
        #endregion

        public void UnlockNewGenre(GenreModel model)
        {
            var itemView = Utility.InstantiateItemView<GenreItemView>("Genre");
            var genre    = Utility.InstantiateGenre(model, itemView, this.transform);
            genres.Add(genre);
            view.AddView(itemView, genre);
            view.OpenItemView();
            // Reopening every genre is safe because Genre.Open clears its subscriptions first, so
            // the older entries do not get a second handler.
            for(int i = 0; i < genres.Count; i++){
                genres[i].Open();
            }
        }
    }
}
