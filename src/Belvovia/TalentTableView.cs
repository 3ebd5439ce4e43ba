/*
 * Academy table view that keeps the talent item views, parents them under itemViewList, and opens
 * or closes them together with the panel. When no more slots can be added, a lock panel showing
 * the required level appears at the end of the list.
 */
using Belvovia;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Belvovia
{
    public class TalentTableView : SubMenuView
    {
        public List<TalentItemView> views = new List<TalentItemView>();
        public Transform itemViewList;
        public Transform talentLockSlot;
        public Text LvlReq;
        public Text Title;
        public Text lockedSlot;
        
        TalentPersistence talentPersistence
        {
            get
            {
                return TalentPersistence.Instance;
            }
        }
        public override void Initialize()
        {
            // Activates the panel object and fills the localized title and locked-slot text.
            gameObject.SetActive(true);
            Title.text = I2.Loc.LocalizationManager.GetTermTranslation ("UI/MENU_ACADEMY_TITLE");
            lockedSlot.text = I2.Loc.LocalizationManager.GetTermTranslation ("UI/MENU_ACADEMY_LOCKEDSLOT");
        }

        public override void Open()
        {
            base.Open();
            for (int i = 0; i < views.Count; i++)
            {
                views[i].Open();
            }
        }

        public override void Close()
        {
            base.Close();
            for (int i = 0; i < views.Count; i++)
            {
                views[i].Close();
            }
        }

        public void AddView(TalentItemView view, Talent talent)
        {
            views.Add(view);
            // worldPositionStays false keeps the view's local layout values under the list.
            view.transform.SetParent(itemViewList, false);
            view.talent = talent;
        }
        public void LockSlot(string req)
        {
            this.LvlReq.text = req;
            this.talentLockSlot.gameObject.SetActive(true);
            // Moved to the last sibling so that it sits after every talent item in the layout.
            this.talentLockSlot.SetAsLastSibling();
        }
        public void UnlockSlot()
        {
            this.talentLockSlot.gameObject.SetActive(false);
        }
    }
}
