/*
 * Serializable record holding a G2U_ID and an Expression string.
 */
using System;

namespace Belvovia
{
    [System.Serializable]
    public class TutorialModel
    {
        public string G2U_ID;
        public string Expression;
    }
}
