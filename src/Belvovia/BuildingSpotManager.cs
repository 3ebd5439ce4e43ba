/*
 * Routes characters among six buildings, stored in containable at the indices that their
 * BuildingType values are cast to. ForceSomeoneToMove and RandomMove pick random buildings but
 * skip the Studio, the building in question and any full building. Both first check
 * HasFreeBuilding, so their retry loops have a valid building to land on.
 */
using Belvovia;
using UnityEngine;

namespace Belvovia
{
    public class BuildingSpotManager : MonoBehaviour, InitializerAwake
    {
        public IBuildingContainable[] containable = new IBuildingContainable[6];

        private static BuildingSpotManager instance;
        public static BuildingSpotManager Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType<BuildingSpotManager>();
                }

                return instance;
            }
        }

        public void InitAwake(System.Action callback)
        {
            // The order here decides which building each BuildingType value reaches.
            containable[0] = TrophyPresenter.Instance;
            containable[1] = ResearchPresenter.Instance;
            containable[2] = AcademyPresenter.Instance;
            containable[3] = StudioPresenter.Instance;
            containable[4] = TVShowPresenter.Instance;
            containable[5] = StorePresenter.Instance;

            if (callback != null)
            {
                callback.Invoke();
            }
        }

        public void ForceSomeoneToMove(CharacterAnimation character, BuildingType buildingToMove)
        {
            // When the target is full, a random occupant is first pushed into another building. If
            // no other building has room, the call returns and the character is not placed.
            if (containable[(int)buildingToMove].IsFull)
            {
                if (!HasFreeBuilding((int)buildingToMove))
                {
                    return;
                }
                int buildinFrom;
                do
                {
                    // Random.Range with ints excludes the upper bound, giving 0 to 5; buildinFrom
                    // is the building that receives the displaced occupant.
                    buildinFrom = UnityEngine.Random.Range(0, 6);
                } while (buildinFrom == (int)BuildingType.Studio || buildinFrom == (int)buildingToMove || containable[buildinFrom].IsFull);

                containable[(int)buildingToMove].ForceSomeoneToMove(containable[buildinFrom]);
            }
            containable[(int)buildingToMove].PutCharacter(character);
        }

        private bool HasFreeBuilding(int excluded)
        {
            // True if any building other than the Studio and the excluded index has an empty spot.
            for (int i = 0; i < containable.Length; i++)
            {
                if (i != (int)BuildingType.Studio && i != excluded && !containable[i].IsFull)
                {
                    return true;
                }
            }
            return false;
        }

        public void RandomMove(CharacterAnimation character, SpotView spot, BuildingType buildingFrom)
        {
            if (!HasFreeBuilding((int)buildingFrom))
            {
                return;
            }
            int buildingToMove;
            do
            {
                buildingToMove = UnityEngine.Random.Range(0, 6);
            } while (buildingToMove == (int)BuildingType.Studio || buildingToMove == (int)buildingFrom || containable[buildingToMove].IsFull);
            
            // Clears the character's current spot before placing it in the chosen building.
            spot.character = null;
            containable[buildingToMove].PutCharacter(character);
        }
    }
}
