using System;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine.UI;

namespace Belvovia.Menu
{
    // The studio logo, shown for a while when the game starts.
    public class SplashMenu : BaseMenu<SplashMenu>
    {
        public Image logo;
        public float duration = 1.5f;

        public static void Show(Action callback)
        {
            Timing.RunCoroutine(Play(Open(), callback));
        }

        static IEnumerator<float> Play(SplashMenu menu, Action callback)
        {
            yield return Timing.WaitForSeconds(menu.duration);
            menu.Close(callback);
        }
    }
}
