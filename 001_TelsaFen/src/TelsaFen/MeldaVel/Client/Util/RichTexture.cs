using System;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Util
{
    public static class RichTexture
    {
        /// <summary>
        /// A new texture holding the centred square of side size (smaller when the texture is);
        /// the source is left untouched.
        /// </summary>
        public static Texture2D CropTexture(this Texture2D texture, int size)
        {
            var side = Math.Min(size, Math.Min(texture.width, texture.height));
            var result = new Texture2D(side, side);
            result.SetPixels(texture.GetPixels((texture.width - side) / 2, (texture.height - side) / 2, side, side));
            result.Apply();
            return result;
        }
    }
}
