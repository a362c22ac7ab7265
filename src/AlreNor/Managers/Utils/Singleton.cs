using UnityEngine;

namespace AlreNor.Managers.Utils
{
    /// <summary>
    /// A MonoBehaviour reached through a static Instance: the one of its type in the scene, looked
    /// up again once it is destroyed.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                    _instance = FindObjectOfType<T>();
                return _instance;
            }
        }
    }
}
