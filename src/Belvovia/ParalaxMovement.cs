/*
 * Shifts this layer sideways to follow a scroll rect. It eases to a per-page offset when a page is
 * chosen, and it tracks the scroll position directly while the user drags.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using DG.Tweening;

namespace Belvovia {
    public class ParalaxMovement : MonoBehaviour {
        public ScrollRect targetScrollRect;

        public float paralaxAmount;

        private int startPosIndex;

        private Tween tween;

        private float calculatedPosition;

        void Start() {
            targetScrollRect
                .OnValueChangedAsObservable()
                .TakeUntilDisable(gameObject)
                .Subscribe(moves => OnTargetMoves(moves.x));

            startPosIndex = 3;

            MoveBuilding(startPosIndex, 0.5f);

            BuildingScrollSnap.onParallax += MoveBuilding;
        }

        private void MoveBuilding(int page, float speed = 0.5f) {
            float position = 0f;

            // The offset is measured from page startPosIndex (3); for page 5 with paralaxAmount 2,
            // position is 4 and the layer eases to x = -4.
            position = (page - startPosIndex) * paralaxAmount;

            tween = transform.DOLocalMoveX(-position, speed).SetEase(Ease.OutQuad);
        }

        private void OnTargetMoves(float moveX) {
            if (BuildingScrollSnap.Instance.dragging) {
                // The page tween is killed so the drag position is not overwritten.
                if (tween != null) tween.Kill();

                // Normalized x is centred on 0.5 and scaled by -5 * paralaxAmount; x 0.7 with
                // amount 2 gives -2.
                calculatedPosition = moveX;
                calculatedPosition -= 0.5f;
                calculatedPosition *= -5;
                calculatedPosition *= paralaxAmount;

                transform.localPosition = new Vector3(calculatedPosition, 0, transform.localPosition.z);
            }
        }

    }

}
