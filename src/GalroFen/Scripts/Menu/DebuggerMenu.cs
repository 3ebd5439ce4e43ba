using System;
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia.Menu
{
    // Shown first in a debug build: the Parse server and the version the game runs with (the cheats are SROptions).
    public class DebuggerMenu : BaseMenu<DebuggerMenu>
    {
        public Text infoTxt;
        public Button okBtn;

        public static void Show(Action callback)
        {
            var menu = Open();
            menu.infoTxt.text = string.Format("Server: {0}\nVersion: {1}\nSave: Ver_{2}", ParseSetting.CurrentServerSet.name, Application.version, AppVersion.VER);
            menu.CloseOn(menu.okBtn, callback);
        }
    }
}
