/*
 * On Start, creates one copy of ChestPrefab under ChestsContainer for each chest in the slot
 * returned by ChestControllerOffline.GetMine, then passes each chest to the CustomChestComponent
 * on that copy. InitChest is virtual, so subclasses can change how each chest is set up.
 * ChestPrefab must be assigned before Start runs.
 */
using System;
using Shell.Template.Chests.UserChests;
using UnityEngine;

namespace AlreNor.Services.MetaGame.Chest.Unity
{
    public abstract class ChestsContainerComponent : MonoBehaviour
    {
        #region Inspector Fields
        public GameObject ChestsContainer;
        #endregion

        #region Overridable Fields
        public GameObject ChestPrefab;
        #endregion

        private void Start()
        {
            // Checked once, before any copies are made, so a missing prefab stops the whole fill
            // instead of failing once per chest.
            if (ChestPrefab == null)
                throw new Exception("Chest Prefab was not defined");

            UserChestsSlot userChestsSlot = ChestControllerOffline.GetMine();
            foreach (UserChest chest in userChestsSlot.UserChests)
            {
                InitChest(chest);
            }
        }

        protected virtual void InitChest(UserChest chest)
        {
            // Load chest prefab
            GameObject chestObj = Instantiate(ChestPrefab, ChestsContainer.transform);
            // Activates the copy so it shows even if the prefab asset is saved inactive.
            chestObj.SetActive(true);

            // Get Chest Controller and verify if it exists
            CustomChestComponent chestComponent = chestObj.GetComponent<CustomChestComponent>();
            // A prefab without the component throws on the first chest, and later chests are not
            // created.
            if (chestComponent == null)
                throw new Exception("The Chest Prefab does not have a ChestComponent script attached");

            // Init Chest
            chestComponent.Init(chest);
        }
    }
}
