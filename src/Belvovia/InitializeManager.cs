/*
 * Runs startup in two sequential phases: each InitializerAwake component in order, then each
 * InitializerStart. Each initializer receives a completion callback; once it is called, the
 * manager waits one frame, advances the shared counter and starts the next initializer. After the
 * Awake phase the counter resets to 0, a garbage collection runs and one more frame passes before
 * the Start phase begins. After the last Start initializer, perks are initialised with the
 * offline-coin calculation and the callback given to Init fires. Frame waits and coroutines use
 * the Timing class from MovementEffects.
 */
using MovementEffects;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Belvovia
{
    public class InitializeManager : MonoBehaviourSingleton<InitializeManager>
    {
        public GameObject[] interfaceStart;
        public GameObject[] interfaceAwake;

        public InitializerAwake[] InitAwake;
        public InitializerStart[] InitStart;

        private float progressCount;
        private int counter;
        private Action initCallback;

        public void Init(Action callback)
        {
            initCallback = callback;
            if (interfaceStart.Length > 0)
            {
                InitStart = new InitializerStart[interfaceStart.Length];
                for (int i = 0; i < interfaceStart.Length; i++)
                {
                    InitStart[i] = interfaceStart[i].GetComponent<InitializerStart>();
                }
            }

            if (interfaceAwake.Length > 0)
            {
                InitAwake = new InitializerAwake[interfaceAwake.Length];
                for (int i = 0; i < interfaceAwake.Length; i++)
                {
                    InitAwake[i] = interfaceAwake[i].GetComponent<InitializerAwake>();
                }
            }

            // Splits half of a progress range evenly across all initializers; for example, 3 Awake
            // and 5 Start initializers give 0.5 / 8 = 0.0625 each.
            progressCount = 0.5f / (InitAwake.Length + InitStart.Length);

            callInitAwake();
        }

        private void callInitAwake()
        {
            // The counter indexes the current initializer. Each initializer must call its callback
            // exactly once: calling it twice skips the next initializer, and never calling it
            // stalls startup.
            InitAwake[counter].InitAwake(checkInitAwakeDone);
        }

        public IEnumerator<float> delayStart()
        {
            System.GC.Collect();
            yield return Timing.WaitForOneFrame;
            callInitStart();
        }

        private void callInitStart()
        {
            InitStart[counter].InitStart(checkInitStartDone);
        }

        private void checkInitAwakeDone()
        {
            Timing.RunCoroutine(checkinitAwake());
        }

        IEnumerator<float> checkinitAwake()
        {
            yield return Timing.WaitForOneFrame;
            // The same counter serves both phases, which is why checkinitAwake resets it to 0
            // before the Start phase.
            counter++;
            if (counter >= InitAwake.Length)
            {
                counter = 0;
                Timing.RunCoroutine(delayStart());
            }
            else
            {
                callInitAwake();
            }
        }

        private void checkInitStartDone()
        {
            Timing.RunCoroutine(checkinitStart());
        }

        IEnumerator<float> checkinitStart()
        {
            yield return Timing.WaitForOneFrame;
            counter++;
            if (counter >= InitStart.Length)
            {
                // Runs only after every Start initializer has reported done, so PerkPersistence
                // can rely on all of them being ready.
                PerkPersistence.Instance.Initialize(PlayerPersistence.Instance.CalculateOfflineCoin);
                if (initCallback != null)
                    initCallback();
            }
            else
            {
                callInitStart();
            }
        }
    }
}
