/*
 * Displays while not yet shown and ShopMenu's new-skin flag is set; disabling it clears that flag.
 */
using UI.Upgrade;

namespace UI.Shop
{
	public class NewSkinNotification : UpgradeNotification
	{
		private void OnDisable()
		{
			ShopMenu.hasUnlockedNewSkin = false;
		}

		protected override bool ShouldDisplay()
		{
			return !IsShown && ShopMenu.hasUnlockedNewSkin;
		}
	}
}
