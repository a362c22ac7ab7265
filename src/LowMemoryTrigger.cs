/*
 * Keeps one object alive across scene loads that frees unused assets on the platform's low-memory
 * signal and on each reset_player event. Every Awake frees assets once, including a later copy's,
 * which then destroys itself, so the handlers are registered only once.
 */
using Gameplay.Player;
using AlreNor.Services.DevTools.EventListener;
using UnityEngine;

public class LowMemoryTrigger : MonoBehaviour
{
    private static LowMemoryTrigger instance;
    
    private void Awake()
    {
        Resources.UnloadUnusedAssets();

        if (instance == null)
        {
            instance = this;
            Application.lowMemory += () => Resources.UnloadUnusedAssets();
            DontDestroyOnLoad(gameObject);
            
            EventListenerCenter.Default.SubscribeUntilDestroy("reset_player", gameObject, 
                delegate(bool b) { Resources.UnloadUnusedAssets(); });
        }
        else
        {
            DestroyImmediate(gameObject);    
        }
    }
}
