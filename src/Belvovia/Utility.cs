/*
 * Static helpers used across the game. They format times from seconds, shorten large numbers with
 * suffixes from the currency abbreviation table, convert between hours and seconds, convert object
 * types, and instantiate prefabs from Resources and initialize them with a model and view. The
 * time helpers split seconds into days, hours, minutes and seconds with repeated floor and
 * remainder steps. The abbreviation helpers work on the decimal string of the rounded number: they
 * keep its first three digits, place a decimal point from the digit count modulo three, and pick a
 * suffix from the exponent divided by three.
 */
using UnityEngine;
using I2.Loc;

namespace Belvovia
{
    public static class Utility
    {
        /// <summary>
        /// Read once when the class is first used. Index 0 serves 4 to 6 digit numbers, index 1
        /// serves 7 to 9 digits, and so on, one index per group of three digits.
        /// </summary>
        private static string[] abbreviationType = Database.AbbrCurrency.AbbrType;

        /// <summary>
        /// Gets animation clip length
        /// </summary>
        public static float GetAnimLength(Animator anim, string name)
        {
            // Stays 0 when no clip in the controller has that name; with duplicate names the first
            // match wins.
            float time = 0;
            var ac = anim.runtimeAnimatorController;

            for (int i = 0; i < ac.animationClips.Length; i++)
                if (ac.animationClips[i].name == name)
                {
                    // Clip length is in seconds.
                    time = ac.animationClips[i].length;
                    break;
                }

            return time;
        }

        public static string ToTime(float seconds)
        {
            string time = string.Empty;

            // Hours are not capped at 24, so 90061 seconds gives "25 : 01 : 01".
            int hour = (int)System.Math.Floor(seconds / 3600);
            seconds %= 3600;

            int minute = (int)System.Math.Floor(seconds / 60);
            seconds %= 60;

            int second = (int)System.Math.Floor(seconds);

            // Single-digit values get a leading zero; a value with three or more digits is kept as
            // it is.
            time += (hour.ToString().Length <= 1 ? "0" : string.Empty) + hour.ToString();
            time += " : ";
            time += (minute.ToString().Length <= 1 ? "0" : string.Empty) + minute.ToString();
            time += " : ";
            time += (second.ToString().Length <= 1 ? "0" : string.Empty) + second.ToString();
            return time;
        }

        public static string ToTimeDynamic(float seconds)
        {
            string time = string.Empty;
            string months = string.Empty;

            int day = (int)System.Math.Floor(seconds / 60 / 60 / 24);
            seconds %= (60 * 60 * 24);
            int hour = (int)System.Math.Floor(seconds / 3600);
            seconds %= 3600;
            int minute = (int)System.Math.Floor(seconds / 60);
            seconds %= 60;
            int second = (int)System.Math.Floor(seconds);

            return time;
        }

        public static string ToDayTime(float seconds, bool displaySec = true, bool dynamic = false)
        {
            string time = string.Empty;
            string months = string.Empty;

            // Example: 93784 seconds gives day 1, then 7384 left gives hour 2, then 184 left gives
            // minute 3, leaving second 4.
            int day = (int)System.Math.Floor(seconds / 60 / 60 / 24);
            seconds %= (60 * 60 * 24);
            int hour = (int)System.Math.Floor(seconds / 3600);
            seconds %= 3600;
            int minute = (int)System.Math.Floor(seconds / 60);
            seconds %= 60;
            int second = (int)System.Math.Floor(seconds);

            // In dynamic mode only the largest non-zero unit is shown. The plural term is used
            // when that value exceeds 1 and the singular term when it is exactly 1. Anything under
            // a minute uses the seconds term, even for 0 or 1.
            if (dynamic)
            {
                if (day != 0)
                {
                    if (day > 1)
                        months = LocalizationManager.GetTermTranslation("Extra/DAYS");        
                    else
                        months = LocalizationManager.GetTermTranslation("Extra/DAY");

                    // The localized term acts as a format string whose first placeholder receives
                    // the count.
                    time = string.Format(months, day.ToString());
                }
                else if (hour != 0)
                {
                    if (hour > 1)
                        months = LocalizationManager.GetTermTranslation("Extra/HOURS");         
                    else
                        months = LocalizationManager.GetTermTranslation("Extra/HOUR");

                    time = string.Format(months, hour.ToString());
                }
                else if (minute != 0)
                {
                    if (minute > 1)
                        months = LocalizationManager.GetTermTranslation("Extra/MINUTES");   
                    else
                        months = LocalizationManager.GetTermTranslation("Extra/TMINUTE");

                    time = string.Format(months, minute.ToString());
                }
                else
                {
                    months = LocalizationManager.GetTermTranslation("Extra/SECONDS");
                    time = string.Format(months, second.ToString());
                }

                return time;
            }

            // Four-part format: day, hour and minute are padded to two digits, while seconds are
            // passed unpadded.
            if (displaySec == true)
            {
                months = LocalizationManager.GetTermTranslation("Extra/TIMERDAYSSECONDS");
                time = string.Format(months, (day.ToString().Length <= 1 ? "0" : string.Empty) + day.ToString(),
                                         (hour.ToString().Length <= 1 ? "0" : string.Empty) + hour.ToString(),
                                         (minute.ToString().Length <= 1 ? "0" : string.Empty) + minute.ToString(), second.ToString());
            }
            else
            {
                months = LocalizationManager.GetTermTranslation("Extra/TIMERDAYS");

                // Without seconds, any time under a minute, including 0, is shown as one minute,
                // so a short remaining time never reads as all zeros.
                if (day == 0 && hour == 0 && minute == 0)
                {
                    minute = 1;
                }
                time = string.Format(months, (day.ToString().Length <= 1 ? "0" : string.Empty) + day.ToString(),
                                         (hour.ToString().Length <= 1 ? "0" : string.Empty) + hour.ToString(),
                                         (minute.ToString().Length <= 1 ? "0" : string.Empty) + minute.ToString());
            }   
                
            return time;
        }

        /// <summary>
        /// Converts the abbreviation.
        /// </summary>
        /// <returns>The abbreviation.</returns>
        /// <param name="numbers">Numbers.</param>
        public static string ToAbbreviation(this double numbers, bool test = false)
        {
            double mathNum;

            // Unless test is true the value is rounded first, so the string normally has no
            // decimal part. With test set, a fractional value keeps its point and decimals in the
            // string and in the length count.
            if (!test)
            {
                mathNum = System.Math.Round(numbers);
            }
            else
            {
                mathNum = numbers;
            }

            // Trace for 1234567: the string "1234567" gives first three digits "123", exponent 6
            // and length 7. Since 7 % 3 = 1, the point goes after one digit to give "1.23", and
            // val = 6/3 - 1 = 1 picks the second suffix.
            string mathString = mathNum.ToString();

            string resBeforeFormat = mathString.Length <= 3 ? mathString : mathString.Substring(0, 3);

            int exponent = mathString.Length - 1;
            int length = mathString.Length;

            // Large doubles print in scientific notation. For "1.234567E+25", "1.23" times 100
            // gives "123" and the exponent 25 gives length 26. Since 26 % 3 = 2, the result is
            // "12.3", and val = 8 - 1 = 7.
            if (mathString.Contains("E"))
            {
                resBeforeFormat = (float.Parse(mathString.Substring(0, 4)) * 100).ToString("###").Substring(0, 3);

                // A string longer than 20 characters is treated as carrying a three-digit
                // exponent, read from its last three characters; otherwise the last two are used.
                if (mathString.Length > 20)
                {
                    exponent = int.Parse(mathString.Substring(mathString.Length - 3, 3));
                }
                else
                {
                    exponent = int.Parse(mathString.Substring(mathString.Length - 2, 2));
                }

                length = exponent + 1;
            }

            // When the length is a multiple of three no point is inserted. For example, 123456
            // becomes "123" with suffix index 0.
            if (mathString.Length > 3 && length % 3 != 0)
            {
                int width = length % 3;
                resBeforeFormat = resBeforeFormat.Insert(width, ".");
            }

            // val is -1 for 1 to 3 digits, so no suffix is added: 999 stays "999", while 1000
            // becomes "1.00" with the first suffix.
            int val = (int)(exponent / 3f) - 1;

            if(val >= 0)
            {
                resBeforeFormat = resBeforeFormat + " " + abbreviationType[val];
            }   

            return resBeforeFormat;
        }

        /// <summary>
        /// Converts the abbreviation currency.
        /// </summary>
        /// <returns>The abbreviation currency.</returns>
        /// <param name="number">Number.</param>
        public static string ToAbbreviationCurrency(double number)
        {
            double digit = number;
            // Same scheme as ToAbbreviation, always on the rounded value, except for small values
            // handled below.
            string mathString = System.Math.Round(digit).ToString();

            string resBeforeFormat = mathString.Length <= 3 ? mathString : mathString.Substring(0, 3);

            int exponent = mathString.Length - 1;
            int length = mathString.Length;

            if (mathString.Contains("E"))
            {
                // Here the mantissa comes from the unrounded number's string, and the exponent is
                // always read as two digits.
                resBeforeFormat = (float.Parse(number.ToString().Substring(0, 4)) * 100).ToString("###").Substring(0, 3);
                exponent = int.Parse(mathString.Substring(mathString.Length - 2, 2));
                length = exponent + 1;
            }

            if (mathString.Length > 3 && length % 3 != 0)
            {
                int width = length % 3;
                resBeforeFormat = resBeforeFormat.Insert(width, ".");
            }
            else if (mathString.Length < 3)
            {
                // A rounded value with fewer than three digits returns the unrounded number with
                // two decimals, so 7.25 gives "7.25". A three-digit value such as 250.4 skips this
                // branch and comes back as "250".
                resBeforeFormat = number.ToString("F2");
                return resBeforeFormat;
            }

            int val = (int)(exponent / 3f) - 1;

            if (val >= 0)
            {
                resBeforeFormat = resBeforeFormat + " " + abbreviationType[val];
            }

            return resBeforeFormat;
        }

        /// <summary>
        /// convert hour to second
        /// cause time score from game is second and 
        /// target from Data.xml is hour
        /// </summary>
        public static float HourToSecond(float hour)
        {
            // For example, 1.5 hours gives 5400 seconds.
            return hour * 60 * 60;
        }

        /// <summary>
        /// convert second to hour
        /// cause time score from game is second and 
        /// target from Data.xml is hour
        /// </summary>
        public static float SecondToHour(float Second)
        {
            // Inverse of HourToSecond: 5400 seconds gives 1.5.
            return Second / 60 / 60;
        }

        public static Genre InstantiateGenre(GenreModel model, GenreItemView view, Transform parent)
        {
            // The prefab is loaded from Resources and cloned on each call. Passing false to
            // SetParent keeps the prefab's local position and scale under the parent; the loaders
            // below, except InstantiateCast, keep world position instead.
            Genre genre = GameObject.Instantiate(Resources.Load<Genre>("Object/Genre"));
            genre.transform.SetParent(parent, false);
            genre.Initialize(model, view);
            return genre;
        }

        public static Trophy InstantiateTrophy(TrophyModel model, TrophyItemView view, Transform parent)
        {
            Trophy trophy = GameObject.Instantiate(Resources.Load<Trophy>("Object/Trophy"));
            trophy.transform.SetParent(parent);
            trophy.Initialize();
            return trophy;
        }

        public static Store InstantiateStore(StoreModel model, StoreItemView view, Transform parent)
        {
            Store store = GameObject.Instantiate(Resources.Load<Store>("Object/Store"));
            store.transform.SetParent(parent);
            store.Initialize(model, view);
            return store;
        }

        public static IAP InstantiateIAP(IAPModel model, IAPItemView view, Transform parent)
        {
            IAP iap = GameObject.Instantiate(Resources.Load<IAP>("Object/IAP"));
            iap.transform.SetParent(parent);
            iap.Initialize(model, view);
            return iap;
        }
        /// <summary>
        /// Instantiate a Show Object from resources folder and Initialize
        /// </summary>
        /// <returns>The tvshow.</returns>
        /// <param name="model">Model which set show to represent.</param>
        public static Show InstantiateShow(TVShowModel model, ShowItemView view, Transform parent, ShowStatus status = ShowStatus.LOCKED)
        {
            // The status is applied before model and view in Initialize and defaults to LOCKED.
            Show show = GameObject.Instantiate(Resources.Load<Show>("Object/Show"));
            show.transform.SetParent(parent);
            show.Initialize(status, model, view);
            return show;
        }

        /// <summary>
        /// Instantiate a Talent from resources folder and Initialize
        /// </summary>
        /// <returns>The talent.</returns>
        /// <param name="model">Model which set talent to represent.</param>
        public static Talent InstantiateTalent(TalentsModel model, TalentItemView view, Transform parent, TalentStatus status = TalentStatus.EMPTY)
        {
            Talent talent = GameObject.Instantiate(Resources.Load<Talent>("Object/Talent"));
            talent.transform.SetParent(parent);
            talent.Initialize(status, model, view);
            return talent;
        }

        public static Achievements.Achievement InstantiateAchievement(AchievementModel model, Achievements.AchievementItemView view, Transform parent)
        {
            Achievements.Achievement ach = GameObject.Instantiate(Resources.Load<Achievements.Achievement>("Object/Achievement"));
            ach.transform.SetParent(parent);
            ach.Initialize(model, view);
            return ach;
        }

        /// <summary>
        /// Instantiate a Cast from resources folder and Initialize
        /// </summary>
        /// <returns>The cast.</returns>
        public static Cast InstantiateCast(CastItemView view, Transform parent)
        {
            Cast cast = GameObject.Instantiate(Resources.Load<Cast>("Object/Cast"));
            cast.transform.SetParent(parent,false);
            cast.Initialize(view);
            return cast;
        }

        /// <summary>
        /// Instantiates character is spine 1d
        /// </summary>
        /// <returns>The character.</returns>
        /// <param name="model">Model.</param>
        public static CharacterAnimation InstantiateCharacter(TalentsModel model)
        {
            GameObject character;

            // A non-empty talentTeam selects the prefab by team and later a skin named by the
            // lowercased codeName. Otherwise the prefab is chosen by G2U_ID and keeps its own
            // skin.
            if (model.talentTeam != string.Empty)
            {
                character = ObjectPoolController.Instantiate(Resources.Load<CharacterAnimation>("Character/Talent/" + model.talentTeam).gameObject);
            }
            else
            {
                character = ObjectPoolController.Instantiate(Resources.Load<CharacterAnimation>("Character/Talent/" + model.G2U_ID).gameObject);
            }

            CharacterAnimation characterAnim = character.GetComponent<CharacterAnimation>();
            // Sorting order and scale are set explicitly on the returned instance instead of being
            // taken from the prefab.
            characterAnim.anim.GetComponent<MeshRenderer>().sortingOrder = 0;

            character.transform.localScale = new Vector3(1, 1, 1);  

            if (model.talentTeam != string.Empty)
            {
                characterAnim.ChangeSkin(model.codeName.ToLower());
            }

            return characterAnim;
        }

        public static Transform InstantiateCharacterCanvas(TalentsModel model)
        {
            Transform characterTransform;
            // One shared "Talent" prefab carrying a SkeletonGraphic is used for UI, and the
            // skeleton data for the talent's G2U_ID is swapped in. Initialize(true) forces
            // re-initialization so the new data takes effect.
            characterTransform = ObjectPoolController.Instantiate(Resources.Load<CharacterAnimation>("Character/Talent/" + "Talent").gameObject).transform;
            Spine.Unity.SkeletonGraphic characterGraphic = characterTransform.GetComponent<Spine.Unity.SkeletonGraphic>();
            characterGraphic.skeletonDataAsset = Resources.Load<Spine.Unity.SkeletonDataAsset>("Character/Spine/" + model.G2U_ID);
            characterGraphic.Initialize(true);

            characterTransform.localScale = new Vector3(1, 1, 1);
            characterTransform.localPosition = new Vector3(0, 0, 0);

            return characterTransform;
        }

        public static CharacterAnimation InstantiateMentor(string id)
        {
            GameObject character;
            // Unlike InstantiateCharacter, only the sorting order is reset here; scale and skin
            // stay as loaded.
            character = ObjectPoolController.Instantiate(Resources.Load<CharacterAnimation>("Character/Mentor/" + id).gameObject);
            CharacterAnimation characterAnim = character.GetComponent<CharacterAnimation>();
            characterAnim.anim.GetComponent<MeshRenderer>().sortingOrder = 0;

            return characterAnim;
        }

        public static StudioEffect GetStudioEffect()
        {
            return GameObject.Instantiate(Resources.Load<StudioEffect>("Effect/Studio/studioEffect"));
        }

        public static T ObjectConversion<T>(this object ConvertFrom)
        {


            // An object that already is a T is returned as is. Otherwise Convert.ChangeType is
            // tried: a boxed double 3.7 becomes int 4, because Convert rounds to the nearest
            // value.
            if (ConvertFrom is T)
            {
                return (T)ConvertFrom;
            }

            // Only InvalidCastException falls back to default(T); other exceptions from
            // ChangeType, such as FormatException or OverflowException, reach the caller.
            try
            {

                // Try a standard conversion e.g double to int, int to double
                return (T)System.Convert.ChangeType(ConvertFrom, typeof(T));


            }
            catch (System.InvalidCastException)
            {


                // Return the default
                return default(T);


            }



        }

        /// <summary>
        /// Instantiates the item view.
        /// </summary>
        /// <returns>The item view.</returns>
        /// <param name="type">Type.</param>
        public static T InstantiateItemView<T>(string type) where T : MonoBehaviour
        {
            // The path is built from the type name, so "Store" loads "Item View/StoreItemView".
            return GameObject.Instantiate(Resources.Load<T>("Item View/" + type + "ItemView"));
        }

        public static Sprite GetIcon(string path)
        {
            // Resources.Load returns null when no sprite exists at the path, and that null is
            // passed on.
            return (Sprite)Resources.Load<Sprite>(path);
        }

    }
}
