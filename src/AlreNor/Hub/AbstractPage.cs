/*
 * Base for hub pages: Init hands in the controller, then subclasses set themselves up in AfterInit
 * and react through the display and close hooks.
 */
using UnityEngine;

namespace AlreNor.Hub
{
    public abstract class AbstractPage : MonoBehaviour
    {
        protected HubPageController pageController;

        public abstract string Name { get; }

        [SerializeField]
        protected GameObject Loader;

        public void Init(HubPageController controller)
        {
            // Stored before AfterInit runs, so overrides can already use pageController.
            this.pageController = controller;
            this.AfterInit();
        }

        protected virtual void AfterInit()
        {
        }

        public virtual void OnDisplay()
        {
        }

        public virtual void OnClose()
        {
        }
    }
}
