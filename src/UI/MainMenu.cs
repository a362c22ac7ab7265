/*
 * A component with no fields or behaviour; attaching it adds nothing.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.ExternalServices.Analytics;
using AlreNor.Services.ExternalServices.Ads;
using UnityEngine;

namespace UI
{
    public class MainMenu : MonoBehaviour
    {

    }
}
