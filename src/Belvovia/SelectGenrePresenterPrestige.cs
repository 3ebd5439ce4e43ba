/*
 * Prestige hook for the genre picker. Its handler is empty, so a prestige leaves the genres list
 * and its objects unchanged.
 */
using UnityEngine;

namespace Belvovia
{
    public class SelectGenrePresenterPrestige : PrestigeSystem
    {
        SelectGenrePresenter selectGenrePresenter
        {
            get { return FindObjectOfType<SelectGenrePresenter>();}
        }
        protected override void Prestige_onPrestige()
        {

        }
    }
}
