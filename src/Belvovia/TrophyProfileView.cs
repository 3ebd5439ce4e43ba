/*
 * Builds one profile row per trophy team, opens every row with the view and clears their perk sums
 * on close.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Belvovia
{
    public class TrophyProfileView : SubMenuView
    {
        public Transform itemViewList;
        public Button previousBtn;
        public List<TrophyProfileItemView> views = new List<TrophyProfileItemView>();

        public override void Initialize()
        {
            base.Initialize();

            for (var i = 0; i < Database.TrophiesTeam.Count; i++)
            {
                // Rows are appended in database order, so a row's index matches its team index in
                // Database.TrophiesTeam.
                var view = Utility.InstantiateItemView<TrophyProfileItemView>("TrophyProfile");
                view.transform.SetParent(itemViewList, false);
                views.Add(view);

                view.Initialize(Database.TrophiesTeam[i]);
            }
        }

        public override void Open()
        {
            base.Open();

            for (var i = 0; i < views.Count; i++)
            {
                views[i].Open();
            }
        }

        public override void Close()
        {
            for (var i = 0; i < views.Count; i++)
            {
                // perkAmount is accumulated by the presenter on each entry, so it is reset before
                // the view closes.
                views[i].perkAmount = 0;
            }
            base.Close();
        }
    }
}
