/*
 * Loads a gettext translation catalog for a culture and holds it in a process-wide single
 * instance. Initialize looks up a Resources text asset named from the culture, parses its bytes as
 * a UTF-8 .mo file, and passes the catalog to UnsafeInstance. A missing asset or any exception
 * falls back to an empty Catalog. The observable is returned already completed with one value.
 */
using System;
using System.Globalization;
using System.IO;
using NGettext;
using NGettext.Loaders;
using UniRx;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Util
{
    public class Messages
    {
        private const string ResourceFmt = "Messages.{0}";
        private static Messages instance = null;

        public ICatalog Catalog { get; private set; }

        private Messages(ICatalog catalog)
        {
            Catalog = catalog;
        }

        /// <summary>
        /// Only the first call creates the instance; later calls return it and ignore the catalog
        /// argument, so a second Initialize with another culture keeps the first catalog.
        /// </summary>
        public static Messages UnsafeInstance(ICatalog catalog = null)
        {
            if (instance == null)
                instance = new Messages(catalog ?? new Catalog());
            return instance;
        }


        public static IObservable<Messages> Initialize(CultureInfo info)
        {
            try
            {
                // The resource name is "Messages." followed by the culture name as transformed by
                // UpperFirst.
                var resName = string.Format(ResourceFmt, info.Name.UpperFirst());
                var textAsset = Resources.Load(resName) as TextAsset;

                if (null != textAsset)
                {
                    var stream = new MemoryStream(textAsset.bytes);
                    var loader =
                        new MoLoader(stream, new MoFileParser(System.Text.Encoding.UTF8, false));
                    var catalog = new Catalog(loader, info);

                    var messages = UnsafeInstance(catalog);
                    return Observable.Return(messages);
                }

                // A missing asset makes Load return null (or the as-cast yield null), landing here
                // with an empty catalog instead of failing.
                var messages2 = UnsafeInstance(new NGettext.Catalog());
                return Observable.Return(messages2);
            }
            catch (Exception)
            {
                var messages = UnsafeInstance(new NGettext.Catalog());
                return Observable.Return(messages);
            }
        }
    }
}
