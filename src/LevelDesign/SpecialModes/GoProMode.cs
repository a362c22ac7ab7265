/*
 * Special mode that turns the camera into a head-mounted view. Awake raises the camera's maximum
 * field of view. Each reset_player event parents the camera anchor to the player's mesh, stops the
 * rotor and hooks gamestart to a coroutine. Half a second after the game starts, that coroutine
 * removes camera position smoothing and hides the player's skinned mesh.
 */
using System.Collections;
using Gameplay;
using Gameplay.Player;
using AlreNor.Services.DevTools.EventListener;
using UnityEngine;

namespace LevelDesign.SpecialModes
{
    public class GoProMode : MonoBehaviour
    {
        private GameCamera gameCamera;
        /// <summary>
        /// Lets only the first gamestart run the coroutine's body, since every reset adds another
        /// subscription.
        /// </summary>
        private bool isStarted;
        
        private void Awake()
        {
            gameCamera = FindObjectOfType<GameCamera>();
            gameCamera.maxFov = 110f;
            EventListenerCenter.Default.SubscribeUntilDestroy("reset_player", gameObject, delegate(bool b) { Apply(); }); 
        }

        private void Apply()
        {
            CameraAnchor anchor = Snowboarder.Player().GetComponentInChildren<CameraAnchor>();
            Transform meshPivot = Snowboarder.Player().GetComponentInChildren<MeshRenderer>().transform;

            Snowboarder.Player().GetComponentInChildren<SnowboarderRotor>().rotationSpeed = 0;
            
            anchor.transform.SetParent(meshPivot);
            anchor.transform.localPosition = Vector3.up / 2;

            EventListenerCenter.Default.SubscribeUntilDestroy("gamestart", gameObject, delegate(bool go) { StartCoroutine(GameStart()); });
        }

        private IEnumerator GameStart()
        {
            if (isStarted)
            {
                yield break;
            }
            
            isStarted = true;

            yield return new WaitForSeconds(0.5f);
            gameCamera.positionSmoothing = 0;

            Snowboarder.Player().GetComponentInChildren<SkinnedMeshRenderer>().enabled = false;

            Crown crown = FindObjectOfType<Crown>();
            // Destroying the mode object reverts nothing here; the camera and player keep the
            // changes already made.
            if (crown != null)
            {
                Destroy(gameObject);
            }
        }
    }
}
