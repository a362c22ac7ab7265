using AlreNor.Services.MetaGame.Chest.Unity;

namespace Shell.Template.Chests.UserChests
{
    /// <summary>
    /// The chest list of the loot-box scene: one CustomChestComponent per chest of the player's
    /// slots, built as ChestsContainerComponent builds them.
    /// </summary>
    public class CustomChestsContainerComponent : ChestsContainerComponent
    {
    }
}
