/*
 * Prestige hook for the cast picker. It destroys each cast entry's view object and Cast object and
 * empties casts, so the next visit builds every entry again. The presenter is found with
 * FindObjectOfType on each access.
 */
using UnityEngine;

namespace Belvovia
{
    public class SelectCastPresenterPrestige : PrestigeSystem
    {
        SelectCastPresenter selectCastPresenter
        {
            get { return FindObjectOfType<SelectCastPresenter>(); }
        }
        protected override void Prestige_onPrestige()
        {
            for (int i = 0; i < selectCastPresenter.casts.Count; i++)
            {
                var cast = selectCastPresenter.casts[i];
                Destroy(cast.GetItemView.gameObject);
                Destroy(cast.gameObject);
            }
            selectCastPresenter.casts.Clear();
        }
    }
}
