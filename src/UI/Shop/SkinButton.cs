/*
 * Represents one shop skin entry. Setup binds a product and shows its name and its asynchronously
 * loaded icon, and UpdateState picks the animator state and clickability from ownership and the
 * saved current skin. After "gamestart" fires, the button is made non-interactable.
 */
using AlreNor.Services.DevTools.EventListener;
using AlreNor.Services.MetaGame.Shop;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Shop
{
	public class SkinButton : MonoBehaviour
	{
		[SerializeField] private Image icon;
		private ShopProduct product;

		public Button Button
		{
			get { return GetComponentInChildren<Button>(); }
		}

		private void Awake()
		{
			EventListenerCenter.Default.SubscribeUntilDestroy<bool>("gamestart", gameObject, b =>
			{
				Button.interactable = false;
			});
		}

		public void Setup(ShopProduct skin)
		{
			product = skin;
			var text = GetComponentInChildren<Text>();
			if (text != null)
			{
				text.text = skin.Name;
			}

			skin.GetIcon().Done(sprite =>
			{
				icon.overrideSprite = sprite;
			});
	   			
			UpdateState();
		}

		public void UpdateState()
		{
			var isActive = ShopMenu.CurrentSkin == product.ProductId;
			var isPurchased = product.IsOwned;

			var animator = GetComponent<Animator>();

			// Only owned, unselected skins can be clicked; Active takes priority over Unlocked,
			// then Locked.
			Button.interactable = isPurchased && !isActive;
			if (isActive)
			{
				animator.Play("Active");
			}
			else if (isPurchased)
			{
				animator.Play("Unlocked");
			}
			else
			{
				animator.Play("Locked");
			}
		}
	}
}
