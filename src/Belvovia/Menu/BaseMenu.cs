using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia.Menu
{
    // A screen of the splash scene. Its children are its view; its static Show/Hide find it in the scene.
    public abstract class BaseMenu<T> : MonoBehaviour where T : BaseMenu<T>
    {
        protected static T Menu { get { return FindObjectOfType<T>(); } }

        protected void Awake()
        {
            Display(false);
        }

        void Display(bool visible)
        {
            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(visible);
            }
        }

        protected static T Open()
        {
            var menu = Menu;
            menu.Display(true);
            return menu;
        }

        protected void Close(Action callback)
        {
            Display(false);
            if (callback != null) callback();
        }

        // Closes the screen and calls back when the button is tapped.
        protected void CloseOn(Button button, Action callback)
        {
            button.OnClickAsObservable().Take(1).Subscribe(_ => Close(callback));
        }
    }
}
