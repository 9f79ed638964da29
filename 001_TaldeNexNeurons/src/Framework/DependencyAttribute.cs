/*
 * A marker attribute that carries no data and can be put only on properties.
 */
using System;

namespace TaldeNex.Neurons.Framework
{
    [AttributeUsage(AttributeTargets.Property)]
    public class DependencyAttribute : Attribute
    {
    }
}
