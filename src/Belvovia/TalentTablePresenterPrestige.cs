/*
 * On prestige, tears down every talent. Each one has its milestone and perks reset and saved, its
 * item view and talent objects destroyed, and its character returned through the object pool
 * controller. Both lists are then emptied, and Clear wipes the saved talent keys and rebuilds a
 * single empty talent.
 */
using UnityEngine;

namespace Belvovia
{
    public class TalentTablePresenterPrestige : PrestigeSystem {

        TalentTablePresenter talentTablePresenter
        {
            get
            {
                return FindObjectOfType<TalentTablePresenter>();
            }
        }

        protected override void Prestige_onPrestige()
        {
            for (int i = 0; i < talentTablePresenter.talents.Count; i++)
            {
                Talent talent = talentTablePresenter.talents[i];
                talent.milestone = 0;
                talent.perkModelList.Clear();
                talent.SaveMilestoneTalent();

                // Destroy View
                Destroy(talent.GetItemView.gameObject);
                // Destroy Character
                if (talent.character != null)
                {
                    ObjectPoolController.Destroy(talent.character.gameObject);
                }
                // Destroy Talent
                Destroy(talent.gameObject);
            }

            talentTablePresenter.talents.Clear();
            // The view's list is emptied before Clear, so Initialize adds the new views to an
            // empty list.
            talentTablePresenter.view.views.Clear();
            talentTablePresenter.Clear();
        }
    }
}
