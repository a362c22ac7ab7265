/*
 * Abstract Unity component that holds one UserChest and forwards activation and acceleration to
 * ChestControllerOffline; subclasses may override Init or either action.
 */
namespace AlreNor.Services.MetaGame.Chest.Unity
{
    public abstract class ChestComponent : UnityEngine.MonoBehaviour
    {
        public UserChest _userChest{ get; private set; }

        public ChestComponent(UserChest chest)
        {
            Init(chest);
        }

        public virtual void Init(UserChest chest)
        {
            _userChest = chest;
        }

        public virtual void ActivateChest()
        {
            // The returned slot is ignored; the activation is persisted by the slot's own Save.
            ChestControllerOffline.ActivateOne(this._userChest);
        }

        public virtual void AccelerateChest()
        {
            // Rejections, such as accelerating a chest that is not activated, are logged to the
            // shop console instead of propagating.
            ChestControllerOffline.AccelerateOne(_userChest)
                .Catch(error =>
                {
                    Services.UI.UltimateConsole.ShellLog.Log(Services.UI.UltimateConsole.ShellLog.LogSource.Shop,error);
                });
        }
    }
}
