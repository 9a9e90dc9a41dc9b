/*
 * Class attribute that records one URL string, read back through the Url field.
 */
using System;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [AttributeUsage(AttributeTargets.Class)]
    public class RootAttribute : Attribute
    {
        public readonly string Url;

        public RootAttribute(string url)
        {
            Url = url;
        }
    }
}
