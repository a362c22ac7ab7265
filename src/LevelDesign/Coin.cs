/*
 * Declares an empty component that has no fields or behaviour.
 */
using AlreNor.Services.DevTools.EventListener;
using UnityEngine;

namespace LevelDesign
{
    public class Coin : MonoBehaviour
    {
    }
}
