using System.Collections.Generic;
using AlreNor.Tools.Unity;
using UnityEngine;

namespace AlreNor.Hub
{
    /// <summary>
    /// Root of a hub scene: creates the hub's pages from their prefabs and shows one page at a time.
    /// </summary>
    public class HubPageController : ASceneController
    {
        [SerializeField] private AbstractPage[] Pages;
        [SerializeField] private Transform PageContainer;

        private readonly List<AbstractPage> _pages = new List<AbstractPage>();
        private AbstractPage _current;

        /// <summary>
        /// Runs once the hub scene is loaded; the first page is displayed.
        /// </summary>
        public override void InitScene()
        {
            foreach (AbstractPage prefab in Pages)
            {
                AbstractPage page = Instantiate(prefab, PageContainer);
                page.Init(this);
                page.gameObject.SetActive(false);
                _pages.Add(page);
            }
            if (_pages.Count > 0)
                Display(_pages[0].Name);
        }

        /// <summary>
        /// Closes the page shown so far and displays the page of that name.
        /// </summary>
        public void Display(string pageName)
        {
            if (_current != null)
            {
                _current.OnClose();
                _current.gameObject.SetActive(false);
            }
            _current = _pages.Find(page => page.Name == pageName);
            _current.gameObject.SetActive(true);
            _current.OnDisplay();
        }
    }
}
