/*
 * Lays out the research table. Initialize sets the localized titles and the star and gem lootbox
 * prices. Open and Close show the panel and its item views, and AddView appends an item view under
 * the list.
 */
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia
{
    public class ResearchTableView : SubMenuView
    {
        public Transform itemViewList;
        public Transform AddSlot;
        public Button buyBtn;
        public Button buyGemBtn;
        public Text researchFactoryTitleTxt;
        public Text lootboxCost;
        public Text lootboxCostGem;
        public Text openLootBoxTxt;
        public Text openLootBoxGemText;
        public Text inventoryTitle;
        public List<ResearchItemView> views = new List<ResearchItemView>();

        public override void Initialize()
        {
            gameObject.SetActive(true);
            researchFactoryTitleTxt.text = LocalizationManager.GetTermTranslation("UI/MENU_RESEARCH_TITLE");
            openLootBoxTxt.text = openLootBoxGemText.text = LocalizationManager.GetTermTranslation("UI/MENU_RESEARCH_OPENLOOTBOXBUTTON");
            inventoryTitle.text = LocalizationManager.GetTermTranslation("UI/MENU_RESEARCH_INVENTORYTITLE");
            lootboxCost.text = Database.Lootbox.starCost.ToString();
            lootboxCostGem.text = Database.Lootbox.gemCost.ToString();
        }

        public override void Open()
        {
            base.Open();
            // Item views open only when the freshly reloaded unlock state reports research as
            // unlocked.
            UnlockPersistence.Instance.LoadResearch();
            if(UnlockPersistence.Instance.Research && views != null)
            {
                for (int i = 0; i < views.Count; i++)
                {
                    views[i].Open();
                }
            }
        }

        public override void Close()
        {
            base.Close();

            if (views != null)
            {
                for (int i = 0; i < views.Count; i++)
                {
                    views[i].Close();
                }
            }
        }

        /// <summary>
        /// Parenting with worldPositionStays false keeps the prefab's local layout, and moving
        /// AddSlot last keeps it after every item.
        /// </summary>
        public void AddView(ResearchItemView view, BoosterModel booster)
        {
            views.Add(view);
            view.transform.SetParent(itemViewList, false);
            view.booster = booster;
            AddSlot.SetAsLastSibling();
        }
    }
}
