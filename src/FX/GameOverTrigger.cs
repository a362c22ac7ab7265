/*
 * Turns the first "victory" event into a slow-motion ending. After slowmoWaitTime real seconds it
 * can move the camera to an end view, then drops the time scale to slowMo, holds it for five real
 * seconds and ramps it down to near zero. Start resets the global time scale to 1, so the scene
 * begins at normal speed even if an earlier ending left it slowed.
 */
using Gameplay;
using Gameplay.Player;
using AlreNor.Services.DevTools.EventListener;
using UnityEngine;

namespace FX
{
    public class GameOverTrigger : MonoBehaviour
    {
        [SerializeField] [Range(0,1)] private float slowMo;
        private GameCamera gameCamera;
        [SerializeField] private float slowmoWaitTime;
        [SerializeField] private Vector3 gameOverPosition;
        bool isGameOver;

        void Start()
        {
            gameCamera = FindObjectOfType<GameCamera>();
            Time.timeScale = 1;
            EventListenerCenter.Default.SubscribeUntilDestroy<bool>("victory", this.gameObject,
                GameOver);
        }

        void GameOver(bool hasReachedFinishLine)
        {
            // Later events are ignored, so only one coroutine drives the time scale.
            if (isGameOver)
            {
                return;
            }

            StartCoroutine(WaitForSlowMo(hasReachedFinishLine));
            isGameOver = true;
        }

        void SetupEndCamera()
        {
            var player = Snowboarder.Player();
            var target = player.GetComponentInChildren<CameraTarget>();
            var anchor = player.GetComponentInChildren<CameraAnchor>();
            var position = this.gameOverPosition;
            // Puts the offset's x on the side opposite the player: with gameOverPosition.x 3 and
            // the player at x 2 the anchor shifts by -3; at x 0 Sign returns 1, so the shift is
            // also -3.
            position.x = position.x * -Mathf.Sign(player.transform.position.x);
            anchor.transform.position += position;
            // Zeroing the target's local position moves the look-at point onto its parent; with
            // smoothing off, GameCamera aims at it at once.
            target.transform.localPosition = Vector3.zero;
            gameCamera.RotationSmoothingEnabled = false;
        }

        System.Collections.IEnumerator WaitForSlowMo(bool hasReachedFinishLine)
        {
            // Realtime waits are used because the time scale changes below; scaled waits would
            // stretch, or never finish at zero.
            yield return new WaitForSecondsRealtime(slowmoWaitTime);
            if (hasReachedFinishLine)
            {
                SetupEndCamera();
            }

            Time.timeScale = slowMo;
            yield return new WaitForSecondsRealtime(5);
            while (Time.timeScale > 0)
            {
                yield return null;
                // Falls by slowMo per real second, so from slowMo 0.5 it reaches 0 after one
                // second.
                Time.timeScale = Mathf.Max(0, Time.timeScale - slowMo * Time.unscaledDeltaTime);
            }
            // Ends on a tiny non-zero scale rather than 0.
            Time.timeScale = 0.001f;
        }
    }
}
