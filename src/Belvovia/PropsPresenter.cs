/*
 * Shows or hides scene decorations by whether the director level that unlocks each one is saved as
 * unlocked. It then plays a pop-up for a decoration whose name was left under a pending save key.
 */
using System;
using UnityEngine;
using I2.Loc;

namespace Belvovia
{
    public class PropsPresenter : MonoBehaviour, InitializerStart
    {
        public PropsView[] decors;

        private static PropsPresenter instance;
        public static PropsPresenter Instance
        {
            get
            {
                if (!instance)
                {
                    instance = FindObjectOfType<PropsPresenter>();
                }

                return instance;
            }
        }

        public void InitStart(Action callback)
        {
            for (int i = 0; i < this.decors.Length; i++)
            {
                // Matches a decor to the first director level whose unlocks value equals the
                // GameObject's name; decors with no match are left as they are.
                int index = Array.FindIndex(Database.DirectorLevel.ToArray(), w => w.unlocks == decors[i].name);
                if (index != -1)
                {
                    DirectorLevelModel db = Database.DirectorLevel[index];
                    // A saved key built from either the level's G2U_ID or its unlocks name counts
                    // as unlocked.
                    if (Persistence.Exists("director/unlock" + db.G2U_ID) || Persistence.Exists("director/unlock" + db.unlocks))
                    {
                        this.decors[i].Open();
                    }
                    else
                    {
                        this.decors[i].Close();
                    }
                }
            }

            if (Persistence.Exists("temp/unlock"))
            {
                // The pending name is read from a temporary key, and every decor with that name
                // pops up.
                DecorPopUp(Persistence.LoadFromString<string>("temp/unlock"));
                // The key is deleted after use so that the pop-up plays only once.
                Persistence.Delete("temp/unlock");
            }

            if (callback != null)
            {
                callback();
            }   
        }

        public void DecorPopUp(string name)
        {
            for(int i = 0; i<this.decors.Length; i++)
            {
                if(name == this.decors[i].name)
                {
                    this.decors[i].PopUp();
                }
            }
        }
    }
}
