/*
 * One genre choice in the genre picker. Initialize stores the model and view and derives the icon,
 * the display name and a persistence key from the model. Open shows the view and wires its choose
 * button to play a sound, store this genre in StudioPresenter.genreChosen and push the select cast
 * state. Button subscriptions live in a CompositeDisposable that DeclareDisposable recreates after
 * each disable.
 */
using UnityEngine;

using UniRx;

namespace Belvovia
{
    public class Genre : MonoBehaviour
    {
        public GenreModel model;
        GenreItemView view;
        public Sprite icon;
        public string name;
        CompositeDisposable disposables;
        /// <summary>
        /// Records whether disposables has been created at least once.
        /// </summary>
        bool isDeclared;

        string G2U_IDKey;

        FSM FSM
        {
            get { return Belvovia.FSM.Instance; }
        }
        StudioPresenter studioPresenter
        {
            get { return StudioPresenter.Instance; }
        }
        SoundEffect soundEffect
        {
            get { return SoundEffect.Instance; }
        }
        void OnEnable()
        {
            DeclareDisposable();
        }

        void OnDisable()
        {
            if (!disposables.IsDisposed)
            {
                disposables.Dispose();
            }
        }

        /// <summary>
        /// Makes a fresh container the first time and again after OnDisable has disposed the old
        /// one, so a re-enabled genre can subscribe again.
        /// </summary>
        void DeclareDisposable()
        {
            if (isDeclared == false || disposables.IsDisposed)
            {
                disposables = new CompositeDisposable();
                isDeclared = true;
            }
        }

        /// <summary>
        /// A null argument keeps the current value, and the derived fields change only when a model
        /// is passed.
        /// </summary>
        public void Initialize(GenreModel model = null, GenreItemView view = null)
        {
            if (model != null)
            {
                this.model = model;
            }
            if (view != null)
            {
                this.view = view;
            }
            if (model != null)
            {
                // Key under which SaveIDGenre stores the model's G2U_ID.
                G2U_IDKey = "genre/" +  model.genreName;
                icon = Utility.GetIcon("Icon/Genre/"+ model.G2U_ID);
                name   = model.genreName;
            }
        }

        #region Open/Close
        public void Open()
        {
            view.Open();
            // Cleared before subscribing, so calling Open again, as UnlockNewGenre does, leaves
            // exactly one click handler.
            disposables.Clear();
            view.chooseBtn.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    soundEffect.PlaySound(studioPresenter.ButtonSound);
                    studioPresenter.genreChosen = this;
                    FSM.PushState(FSM.stateSelectCast, TransitionType.Building);
                })
                .AddTo(disposables);

        }
        public void Close()
        {
            if (disposables.Count > 0)
            {
                disposables.Clear();
            }
        }

        public GenreItemView GetItemView
        { get { return view; } }

        #endregion

        /// <summary>
        /// Writes the model's G2U_ID under the key built in Initialize.
        /// </summary>
        void SaveIDGenre()
        {
            Persistence.SaveToString(model.G2U_ID, G2U_IDKey);
        }
    }
}
