/*
 * Base for submenus: Initialize and Close hide the game object, Open shows it, and subclasses may
 * override each of them.
 */
using UnityEngine;

namespace Belvovia
{
    public class SubMenuView : MonoBehaviour {
        public virtual void Initialize()
        {
            gameObject.SetActive(false);
            
        }

        public virtual void Open()
        {
            gameObject.SetActive(true);
        }

        public virtual void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
