using UnityEngine;

namespace AlreNor.Services.GameTools.PatternSpawner
{
    /// <summary>
    /// The root component of a pattern that a picker gives.
    /// </summary>
    public class PatternController : MonoBehaviour
    {
    }
}
