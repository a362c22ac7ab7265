/*
 * GetSprite hands back a pending promise at once and runs Download on MainThreadExecutor. Download
 * rejects the promise with the request's error text on a network or HTTP error. Otherwise it
 * decodes the bytes into a texture and resolves the promise with a sprite pivoted at its centre.
 */
using System;
using System.Collections;
using AlreNor.Tools.Unity;
using RSG;
using UnityEngine;
using UnityEngine.Networking;

namespace AlreNor.Services.DevTools
{
    public static class Media
    {
        /// <summary>Downloads the image at url and makes a sprite of the whole of it.</summary>
        public static IPromise<Sprite> GetSprite(string url)
        {
            Promise<Sprite> promise = new Promise<Sprite>();
            MainThreadExecutor.ExecuteCoroutine(Download(url, promise));
            return promise;
        }

        private static IEnumerator Download(string url, Promise<Sprite> promise)
        {
            using (UnityWebRequest request = UnityWebRequest.Get(url))
            {
                yield return request.SendWebRequest();
                if (request.isNetworkError || request.isHttpError)
                {
                    promise.Reject(new Exception(request.error));
                    yield break;
                }
                // LoadImage resizes this 2×2 texture to the decoded image's size.
                Texture2D texture = new Texture2D(2, 2);
                texture.LoadImage(request.downloadHandler.data);
                promise.Resolve(Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
            }
        }
    }
}
