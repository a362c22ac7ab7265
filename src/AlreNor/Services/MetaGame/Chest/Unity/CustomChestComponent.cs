using AlreNor.Services.MetaGame.Chest.Unity;

namespace Shell.Template.Chests.UserChests
{
    /// <summary>
    /// The chest that ChestsContainerComponent spawns for each of the player's chests; its buttons
    /// call ActivateChest and AccelerateChest.
    /// </summary>
    public class CustomChestComponent : ChestComponent
    {
        public CustomChestComponent() : base(null)
        {
        }
    }
}
