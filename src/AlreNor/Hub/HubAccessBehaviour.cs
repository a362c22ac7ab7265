/*
 * A button handler that loads either the portrait or the landscape hub scene asynchronously,
 * chosen by a serialized setting.
 */
using AlreNor.Tools.Unity;
using UnityEngine;

namespace AlreNor.Hub
{
    public class HubAccessBehaviour : MonoBehaviour
    {
        [SerializeField] private SceneField Landscape;
        [SerializeField] private SceneField Portrait;
        [SerializeField] private HUB_CHOOSED _choosenHub;

        public void ClickOnButton()
        {
            // Portrait is the default; Landscape is used only when the setting is exactly
            // LANDSCAPE.
            string sceneName = Portrait;
            if (this._choosenHub == HUB_CHOOSED.LANDSCAPE)
            {
                sceneName = Landscape;
            }

            ASceneController.LoadSceneAsync(sceneName);
        }
    }
}
