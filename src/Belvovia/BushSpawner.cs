/*
 * Lays out a row of maxBush bush sprites and recycles them so the row keeps covering the area
 * around refParent as it moves. listBush stays ordered from lowest to highest x. When refParent
 * has shifted more than one bushSize since lastPos, Update moves the bush at one end to just past
 * the other end and recomputes the midpoint that chooses the direction.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Belvovia {
    public class BushSpawner : MonoBehaviour {
        public Sprite[] bushSprites;

        public Transform parentTransform;
        public Transform refParent;

        public GameObject grassObj;

        public int maxBush = 5;
        public float bushSize = 7.2f;

        private List<GameObject> listBush = new List<GameObject>();

        float midBushPos;
        float lastPos;
        bool created = false;

        // Use this for initialization
        void Start() {
            SpawnBushes();
        }

        void SpawnBushes() {
            for (int i = 0; i < maxBush; i++) {
                // The index is drawn from 0 to 5, so bushSprites needs at least six entries.
                var idx = UnityEngine.Random.Range(0, 6);
                GameObject Grass = Instantiate(grassObj);
                Grass.GetComponent<SpriteRenderer>().sprite = bushSprites[idx];
                Grass.transform.SetParent(parentTransform);
                // Bushes start at (i - 2) * bushSize; with maxBush 5 and bushSize 7.2 they sit at
                // -14.4, -7.2, 0, 7.2 and 14.4, giving a midpoint of 0.
                Grass.transform.localPosition = new Vector2((-2 + i) * bushSize, 0);
                listBush.Add(Grass);
            }

            created = true;

            lastPos = refParent.localPosition.x;

            CountMidPos();

            Debug.Log("<color=blue>MID POS : " + midBushPos + "</color>");
        }

        void CountMidPos() {
            midBushPos = (listBush[0].transform.localPosition.x + listBush[maxBush - 1].transform.localPosition.x) / 2;
        }


        void Update() {
            if (!created)
                return;

            if (Mathf.Abs(refParent.localPosition.x - lastPos) > bushSize) {
                // Example: with the row above and refParent moving from 0 to 8, the bush at 14.4
                // moves to -21.6 and becomes index 0, and the midpoint drops to -7.2.
                if (refParent.localPosition.x > midBushPos) {
                    var lastBush = listBush[maxBush - 1];

                    lastBush.transform.localPosition = new Vector2(listBush[0].transform.localPosition.x - bushSize, 0);

                    listBush.Remove(listBush[maxBush - 1]);
                    listBush.Insert(0, lastBush);

                    Debug.Log("<color=red>NEW POS : " + midBushPos + ", REF : " + refParent.localPosition.x + " </color>");

                    CountMidPos();
                } else if (refParent.localPosition.x <= midBushPos) {
                    var firstBush = listBush[0];

                    firstBush.transform.localPosition = new Vector2(listBush[maxBush - 1].transform.localPosition.x + bushSize, 0);

                    listBush.Remove(listBush[0]);
                    listBush.Add(firstBush);

                    Debug.Log("<color=orange>NEW POS : " + midBushPos + ", REF : " + refParent.localPosition.x + "</color>");

                    CountMidPos();
                }

                lastPos = refParent.localPosition.x;
            }
        }
    }
}
