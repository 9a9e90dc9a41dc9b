/*
 * Exposes a static entry point for sharing a texture as an image.
 */
using UniRx;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Util
{
    public static class NativeSharing
    {
        public static void ShareImage(Texture2D createdTexture)
        {
        }
    }
}
