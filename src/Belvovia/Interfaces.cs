using UnityEngine.UI;

namespace Belvovia
{
    // Something the buy-confirmation pop-up sells.
    public interface IBuyable
    {
        string GetID { get; }
        string GetItemName { get; }
        string GetItemDescription { get; }
        CostType GetCostType { get; }
        double GetCostAmount { get; }
        void Buy();
    }

    // A building whose spots hold walking characters.
    public interface IBuildingContainable
    {
        bool IsFull { get; }
        void PutCharacter(CharacterAnimation character);
        void ForceSomeoneToMove(IBuildingContainable destination);
    }

    // A building with a menu page that opens when the page scrolls to it.
    public interface IBuildingMenu
    {
        void AnimBuilding();
        void OnOpenMenu(int previous, int next);
        void OnCloseMenu();
    }

    public interface IBonus
    {
    }

    public interface ISidePanelView
    {
        void Initialize();
        void Open();
        void Close();
        Button PreviousBtn();
    }
}
