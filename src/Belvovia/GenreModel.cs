/*
 * Serializable genre record: id, display name, tier and backdrop string.
 */
using System;

namespace Belvovia
{
    [System.Serializable]
    public class GenreModel
    {
        public string G2U_ID;
        public string genreName;
        public int tier;
        public string backdrop;
    }
}
