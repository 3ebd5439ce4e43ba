/*
 * Singleton component holding a movie count, set to zero on Start, and a running tap-chance income
 * total that addIncome adds to.
 */
using UnityEngine;

namespace Belvovia
{
    public class StudioPersistence : MonoBehaviour
    {
        private static StudioPersistence instance;
        public int movieCount;
        public double TapChanceIncome;

        public static StudioPersistence Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType<StudioPersistence>();
                }
                return instance;                
            }
        }            

        void Start()
        {
            movieCount = 0;
        }

        public void addIncome(double income)
        {
            // Only adds; nothing in this class resets the total.
            TapChanceIncome += income;
        }

    }
}
