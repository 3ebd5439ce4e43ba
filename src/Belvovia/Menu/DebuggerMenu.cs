using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia.Menu
{
    // Shown first in a debug build: the Parse server and the version the game runs with. It stays for the whole run as
    // SRDebugger's panel: the trigger button shows or hides the SROptions cheats.
    public class DebuggerMenu : BaseMenu<DebuggerMenu>
    {
        public Text infoTxt;
        public Button okBtn;
        public Button triggerBtn;
        public DebuggerOptionsView options;

        public static void Show(Action callback)
        {
            var menu = Open();
            DontDestroyOnLoad(menu.gameObject);
            menu.infoTxt.text = string.Format("Server: {0}\nVersion: {1}\nSave: Ver_{2}", ParseSetting.CurrentServerSet.name, Application.version, AppVersion.VER);
            menu.options.gameObject.SetActive(false);
            menu.options.Bind(SROptions.Current);
            menu.triggerBtn.OnClickAsObservable().Subscribe(_ => menu.options.gameObject.SetActive(!menu.options.gameObject.activeSelf));
            menu.CloseOn(menu.okBtn, () =>
            {
                menu.triggerBtn.gameObject.SetActive(true);
                if (callback != null) callback();
            });
        }
    }

    // SRDebugger's options: a field per SROptions amount, a button per SROptions action.
    public class DebuggerOptionsView : MonoBehaviour
    {
        public InputField coinAmount, gemAmount, starAmount, ticketAmount;
        public Button levelUpBtn, addCoinBtn, addGemBtn, addStarBtn, addTicketBtn;
        public Button uploadBtn, downloadBtn, printSaveBtn, printObjectIdBtn, compareBtn, balancingVersionBtn;

        public void Bind(SROptions options)
        {
            Amount(coinAmount, options.CoinAmount, v => options.CoinAmount = v);
            Amount(gemAmount, options.GemAmount, v => options.GemAmount = v);
            Amount(starAmount, options.StarAmount, v => options.StarAmount = v);
            Amount(ticketAmount, options.TicketAmount, v => options.TicketAmount = v);
            levelUpBtn.OnClickAsObservable().Subscribe(_ => options.LevelUp());
            addCoinBtn.OnClickAsObservable().Subscribe(_ => options.AddCoin());
            addGemBtn.OnClickAsObservable().Subscribe(_ => options.AddGem());
            addStarBtn.OnClickAsObservable().Subscribe(_ => options.AddStar());
            addTicketBtn.OnClickAsObservable().Subscribe(_ => options.AddGoldenTicket());
            uploadBtn.OnClickAsObservable().Subscribe(_ => options.UploadSaveData());
            downloadBtn.OnClickAsObservable().Subscribe(_ => options.DownloadSaveData());
            printSaveBtn.OnClickAsObservable().Subscribe(_ => options.PrintDownloadedSaveData());
            printObjectIdBtn.OnClickAsObservable().Subscribe(_ => options.PrintObjectID());
            compareBtn.OnClickAsObservable().Subscribe(_ => options.ResolveConflict());
            balancingVersionBtn.OnClickAsObservable().Subscribe(_ => options.CheckBalancingVersion());
        }

        static void Amount(InputField field, double value, Action<double> set)
        {
            field.text = value.ToString();
            field.onEndEdit.AddListener(text => set(double.Parse(text)));
        }
    }
}
