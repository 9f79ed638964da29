/*
 * Generic EventArgs carrying one value of type T, given at construction and replaceable through
 * Value.
 */
using System;

namespace TaldeNex.RalbeZo.Framework
{
    public class EventArgs<T>:EventArgs 
    {
        public EventArgs(T value)
        {
            Value = value;
        }

        T _value;

        public T Value
        {
            get { return _value; }
            set { _value = value; }
        }
    }
}
