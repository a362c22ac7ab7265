// Stand-in for the device's native in-app review prompt: RequestReview prints that it was asked.
using UnityEngine;

namespace AlreNor.Services.MetaGame.Rating
{
    public static class NativeReviewRequest
    {
        /// <summary>Asks the device for its in-app review prompt.</summary>
        public static void RequestReview()
        {
            Debug.Log("Native review requested");
        }
    }
}
