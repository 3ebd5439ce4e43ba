// Stand-in for I2 Localization (I2.Loc): LocalizationManager reads the English terms from the TextAsset "I2Terms"
// (src/Assets/Resources/I2Terms.json, a flat JSON object {"Category/Term": "text", ...}, in file order).
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static Dictionary<string, string> terms;

        static Dictionary<string, string> Terms
        {
            get
            {
                if (terms == null)
                {
                    var asset = Resources.Load<TextAsset>("I2Terms");
                    if (asset == null) Debug.LogError("I2Terms not found");
                    terms = asset == null ? new Dictionary<string, string>() : JsonConvert.DeserializeObject<Dictionary<string, string>>(asset.text);
                }
                return terms;
            }
        }

        // A missing term comes back as the term itself, so the game shows its name instead of failing. English is the
        // only language here, so overrideLanguage changes nothing.
        public static string GetTermTranslation(string Term, string overrideLanguage = null) =>
            Term != null && Terms.TryGetValue(Term, out var text) ? text : Term;

        public static List<string> GetTermsList(string Category = null) =>
            Terms.Keys.Where(t => Category == null || (t.LastIndexOf('/') is int i && i >= 0 && t.Substring(0, i) == Category)).ToList();
    }
}
