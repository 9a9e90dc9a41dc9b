/*
 * Class attribute that records one pattern string, read back through the Pattern field.
 */
using System;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PathAttribute : Attribute
    {
        public readonly string Pattern;

        public PathAttribute(string pattern)
        {
            Pattern = pattern;
        }
    }
}
