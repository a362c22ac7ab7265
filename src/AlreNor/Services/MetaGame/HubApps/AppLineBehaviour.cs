using AlreNor.Services.MetaGame.CrossPromotion;
using AlreNor.Services.UI.UltimateConsole;
using AlreNor.Tools.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Services.MetaGame.HubApps
{
    /// <summary>
    /// One line of the hub's apps page: the app's name and icon; a tap opens its store page.
    /// </summary>
    public class AppLineBehaviour : MonoBehaviour
    {
        [SerializeField] private Text AppName;
        [SerializeField] private Image Icon;
        [SerializeField] private Button Button;

        public void Init(CrossPromotionModel app)
        {
            AppName.text = app.Name;
            Button.onClick.AddListener(() => Application.OpenURL(app.Links.GetURL()));
            app.GetIcon()
                .ThenInMainThread(sprite =>
                {
                    // The icon may arrive after the hub was left.
                    if (!this) return;
                    Icon.sprite = sprite;
                })
                .CatchInMainThread(err => ShellLog.LogWarning(ShellLog.LogSource.CrossPromotion, err));
        }
    }
}
