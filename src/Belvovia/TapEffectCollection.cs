/*
 * Plays tap feedback: a pooled visual effect at the touch point plus a tap sound, and on some
 * buildings a studio effect. InitAwake collects one Effect per child as the pool and builds the
 * sound table. InitStart subscribes to the three studios' status and to the tap event. CheckStatus
 * keeps the per-studio flags and the in-progress list that Play picks from, and playEffect handles
 * placement, sound and the optional coin bonus.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using Belvovia.Bonus;
using InitializationSystem;

namespace Belvovia {
    public class TapEffectCollection : MonoBehaviour, InitializerAwake, InitializerStart {
        private List<Effect> effect = new List<Effect>();
        public Studio[] studios;
        public List<Studio> studioProgressing = new List<Studio>();
        public int studioProgressingCount;
        private bool[] isStudioProgress = new bool[3];
        public float tap;
        public Canvas myCanvas;

        public Vector2 touchPos;
        int z;

        Hashtable audioHash;
        [Header("Audio Sound")]
        public AudioClip Tap1;
        public AudioClip Tap2;
        public AudioClip goldTap;

        static TapEffectCollection instance;

        #region Initialzier
        public void InitAwake(Action callback) {
            audioHash = new Hashtable();
            audioHash.Add("1", Tap1);
            audioHash.Add("2", Tap2);
            // Each direct child must carry an Effect component, and the pool follows the child
            // order.
            foreach (Transform child in transform) {
                effect.Add(child.GetComponent<Effect>());
                child.GetComponent<Effect>().Initialize();
            }
            if (callback != null) {
                callback.Invoke();
            }
        }

        public void InitStart(Action callback) {
            studios[0].status.Subscribe(status => CheckStatus(0, status));
            studios[1].status.Subscribe(status => CheckStatus(1, status));
            studios[2].status.Subscribe(status => CheckStatus(2, status));

            // The static event keeps a reference to this object, so OnDestroy removes the handler
            // again.
            TapAnywherePresenter.onTapE += Play;

            // tap mirrors the persisted tap effect value until this object is destroyed.
            PlayerPersistence.Instance.tapEffect.TakeUntilDestroy(gameObject).Subscribe(tapE => tap = tapE);
            if (callback != null) {
                callback.Invoke();
            }
        }
        #endregion

        void OnDestroy() {
            TapAnywherePresenter.onTapE -= Play;
        }

        /// <summary>
        /// order is the studio's index, 0 to 2. Each status change sets or clears that flag, and
        /// the studio is added to or removed from the list.
        /// </summary>
        void CheckStatus(int order, StudioStatus status) {
            if (status == StudioStatus.PROGRESS) {
                isStudioProgress[order] = true;
                studioProgressing.Add(studios[order]);
            } else {
                isStudioProgress[order] = false;
                studioProgressing.Remove(studios[order]);
            }
            CheckProgress();
        }

        void CheckProgress() {
            studioProgressingCount = 0;

            // The count comes from the three flags rather than from the list, and a count of zero
            // also empties the list.
            for (int i = 0; i < 3; i++) {
                if (isStudioProgress[i]) studioProgressingCount++;
            }

            if (studioProgressingCount == 0)
                studioProgressing.Clear();
        }

        public void Play() {
            if (studioProgressingCount > 0 && FSM.Instance.buildingNumber.Value == 3) {
                playEffect();

                // Random.Range with int bounds excludes the upper bound, so this picks an index
                // from 0 to Count - 1.
                int number = UnityEngine.Random.Range(0, studioProgressing.Count);

                studioProgressing[number].effectView.PlayEffect();
            }
            else if (FSM.Instance.buildingNumber.Value == 2 && !TalentTablePresenter.Instance.canOpenMenu && StoreTablePresenter.Instance.fingerofTime) {
                playEffect();
            }
            else if (FSM.Instance.buildingNumber.Value == 5 && !TVShowTablePresenter.Instance.canOpenMenu && StoreTablePresenter.Instance.fingerofTime) {
                playEffect();
            }
        }

        public void playEffect(bool coinChance = false) {
            Vector3 worldPos = new Vector3();
            Vector2 pos;

            worldPos.x = touchPos.x;
            worldPos.y = touchPos.y;

            // touchPos is a screen point; it is converted to canvas-local coordinates here and
            // later back to a world point for the effect.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(myCanvas.transform as RectTransform, worldPos, myCanvas.worldCamera, out pos);

            for (int i = 0; i < effect.Count; i++) {
                // The first inactive pooled effect is used; if all are active, no visual plays but
                // the sound below still does.
                if (!effect[i].gameObject.activeInHierarchy) {
                    worldPos = myCanvas.transform.TransformPoint(pos);

                    effect[i].gameObject.SetActive(true);
                    effect[i].Play(worldPos.x, worldPos.y, coinChance);

                    break;
                }
            }
            if (coinChance) {
                BonusPresenter.Instance.AppearChanceIncome_Coin(StoreTablePresenter.Instance.GetWorthCoin(SelectStudioPresenter.Instance.goldfingerPerk.amount), Camera.main.ScreenToWorldPoint(touchPos));
                SoundEffect.Instance.PlaySound(goldTap);
            } else
                SoundEffect.Instance.PlaySound((AudioClip)audioHash[UnityEngine.Random.Range(1, 3).ToString()]);
        }

        public static TapEffectCollection Instance {
            get {
                if (!instance)
                    instance = FindObjectOfType<TapEffectCollection>();
                return instance;
            }
        }
    }
}
