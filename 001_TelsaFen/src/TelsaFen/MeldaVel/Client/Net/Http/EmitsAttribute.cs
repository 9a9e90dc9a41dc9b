/*
 * Class attribute that records one Type, read back through the Model field.
 */
using System;

namespace TelsaFen.MeldaVel.Client.Net.Http
{
    [AttributeUsage(AttributeTargets.Class)]
    public class EmitsAttribute : Attribute
    {
        public readonly Type Model;

        public EmitsAttribute(Type model)
        {
            Model = model;
        }
    }
}
