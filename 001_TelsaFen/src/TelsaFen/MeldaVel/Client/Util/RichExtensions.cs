using System;
using System.IO;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace TelsaFen.MeldaVel.Client.Util
{
    public static class RichExtensions
    {
        /// <summary>
        /// Reads the stream from its current position to the end.
        /// </summary>
        public static byte[] ToArray(this Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        /// <summary>
        /// "en-US" gives "En-US"; null and empty stay as they are.
        /// </summary>
        public static string UpperFirst(this string text)
        {
            return string.IsNullOrEmpty(text) ? text : char.ToUpperInvariant(text[0]) + text.Substring(1);
        }

        public static string ToStringNullOk(this int value)
        {
            return value.ToString();
        }

        public static void DisposeSafe(this IDisposable disposable)
        {
            if (disposable != null)
                disposable.Dispose();
        }

        /// <summary>
        /// Shows each sprite the source emits.
        /// </summary>
        public static void SetSpriteAsync(this Image image, IObservable<Sprite> source)
        {
            source.Subscribe(sprite => image.sprite = sprite);
        }

        public static void SetTextureAsync(this RawImage image, IObservable<Texture2D> source)
        {
            source.Subscribe(texture => image.texture = texture);
        }
    }
}
