/*
 * Shows one upgrade's level, read from the parent UpgradeMenu once on Awake and made one-based, so
 * stored level 0 reads "LVL 1".
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Upgrade
{
	public class CurrentUpgradeLevelDisplay : MonoBehaviour
	{
		[SerializeField] private UpgradeMenu.Upgrade upgrade;

		private void Awake()
		{
			RefreshDisplay();
		}

		private void RefreshDisplay()
		{
			var lvl = GetComponentInParent<UpgradeMenu>().GetUpgradeLevel(upgrade);
			GetComponent<Text>().text = string.Format("LVL {0}", lvl + 1);
		}
	}
}
