/*
 * Floats a bot's name above its snowboarder in the bot's body colour. The label is hidden beyond
 * maxDisplayDistance from the game camera and turned to face that camera each frame. Labels under
 * a human player deactivate themselves in Awake.
 */
using Gameplay;
using Gameplay.Player;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class PlayerNameLabel : MonoBehaviour
    {
        [SerializeField] private float maxDisplayDistance;
        private GameCamera gameCamera;




        private Snowboarder snowboarder;



        private void Awake()
        {
            snowboarder = GetComponentInParent<Snowboarder>();
            var name = snowboarder.name;
            if (snowboarder.IsBot)
            {
                var text = GetComponentInChildren<Text>();

                var renderer = snowboarder.GetComponentInChildren<SkinnedMeshRenderer>();
                var color = renderer.material.color;

                text.text = name;
                text.color = color;

                gameCamera = FindObjectOfType<GameCamera>();
            }
            else
            {

                // An inactive object gets no Update calls, so gameCamera, left unset on this path,
                // is not read while the label stays off.
                gameObject.SetActive(false);
            }
        }

        private void Update()
        {
            UpdateDisplay();
            UpdateRotation();
        }

        private void UpdateDisplay()
        {
            var text = GetComponentInChildren<Text>();

	        text.text = snowboarder.name;

            var distance = Vector3.Distance(gameCamera.transform.position, transform.position);
            // For example, with a limit of 20, a camera 25 units away disables the Canvas while
            // the text and rotation keep updating.
            var shouldDisplay = distance <= maxDisplayDistance;
            GetComponent<Canvas>().enabled = shouldDisplay;
        }

        private void UpdateRotation()
        {
            transform.LookAt(gameCamera.transform.position);
        }
    }
}
