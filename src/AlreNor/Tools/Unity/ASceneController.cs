using System;
using System.Linq;
using RSG;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AlreNor.Tools.Unity
{
    /// <summary>
    /// The root behaviour of a scene. LoadSceneAsync loads the scene, runs InitScene on its root
    /// controller, then resolves with it.
    /// </summary>
    public abstract class ASceneController : MonoBehaviour
    {
        public abstract void InitScene();

        /// <summary>single false adds the scene to the loaded ones.</summary>
        public static IPromise<ASceneController> LoadSceneAsync(string sceneName, bool single = true)
        {
            Promise<ASceneController> promise = new Promise<ASceneController>();
            SceneManager.LoadSceneAsync(sceneName, single ? LoadSceneMode.Single : LoadSceneMode.Additive).completed += operation =>
            {
                ASceneController controller = SceneManager.GetSceneByName(sceneName).GetRootGameObjects()
                    .Select(root => root.GetComponent<ASceneController>())
                    .FirstOrDefault(found => found != null);
                if (controller == null)
                {
                    promise.Reject(new Exception("No ASceneController at the root of scene " + sceneName));
                    return;
                }
                controller.InitScene();
                promise.Resolve(controller);
            };
            return promise;
        }
    }
}
