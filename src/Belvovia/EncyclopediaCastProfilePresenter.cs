/*
 * Opens the cast profile page for a talent and returns to the encyclopedia panel when the user
 * goes back. InitStart creates the disposable and initializes the view, so it must run before
 * Open. Open subscribes the back button into the disposable, and Close clears that subscription,
 * has the view return its character, and reopens panelPres.
 */
using UnityEngine;
using UniRx;
using System;

namespace Belvovia
{
    public class EncyclopediaCastProfilePresenter : MonoBehaviour, InitializerStart
    {
        CompositeDisposable disposable;

        public EncyclopediaCastProfileView view;
        public EncyclopediaPanelPresenter panelPres;
        public AudioClip ButtonClick;

        private static EncyclopediaCastProfilePresenter instance;

        public void InitStart(Action callback)
        {
            disposable = new CompositeDisposable();
            view.Initialize();

            if(callback != null)
                callback();
        }

        public void Open(TalentsModel model)
        {
            view.PreviousBtn.OnClickAsObservable().Subscribe(_ =>
            {
                // The sound plays after Close has already cleared this subscription and reopened
                // the encyclopedia panel.
                Close();
                SoundEffect.Instance.PlaySound(ButtonClick);
            })
            .AddTo(disposable);
            view.Open(model);
        }
        public void Close()
        {
            view.Close();
            disposable.Clear();
            panelPres.Open();
        }

        public static EncyclopediaCastProfilePresenter Instance
        {
            get
            {
                // The lookup runs on first use and again whenever the cached object has been
                // destroyed.
                if(!instance)
                {
                    instance = FindObjectOfType<EncyclopediaCastProfilePresenter>();
                }

                return instance;
            }
        }
    }
}
