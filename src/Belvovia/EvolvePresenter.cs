/*
 * Connects evolve requests to EvolveView. StartEvolve stores the caller's callback and passes
 * FinishEvolve to the view, and when FinishEvolve runs it invokes that stored callback. InitAwake
 * initialises the view during the startup sequence, then reports back through the callback it was
 * given.
 */
using UnityEngine;

namespace Belvovia
{
    public class EvolvePresenter : MonoBehaviour, InitializerAwake
    {
        public EvolveView view;

        /// <summary>
        /// Holds only the latest caller's callback: a second StartEvolve before FinishEvolve runs
        /// replaces the first callback, which then never fires.
        /// </summary>
        private System.Action callback;

        #region Singleton

        private static EvolvePresenter instance;

        public static EvolvePresenter Instance
        {
            get
            {
                if (!instance)
                {
                    // The scene is searched only while no instance is cached; if none exists, null
                    // is returned and every later access searches again.
                    instance = FindObjectOfType <EvolvePresenter>();
                }

                return instance;
            }
        }

        #endregion

        public void InitAwake(System.Action callback)
        {
            view.Initialize();
            if (callback != null)
                callback();
        }

        public void StartEvolve(System.Action callback, TalentsModel prevModel, TalentsModel nextModel)
        {
            this.callback = callback;
            view.StartEvolve(FinishEvolve, prevModel, nextModel);
        }

        public void FinishEvolve()
        {
            if (callback != null)
                callback();
        }
    }
}
