/*
 * Runs a callback only when a value has the wanted reference type, or when two references are both
 * non-null.
 */
using System;
using GalaSoft.MvvmLight.Messaging;


namespace TaldeNex.Neurons.Framework.Helpers
{
    public static partial class ObjectHelper
    {

        /// <summary>
        /// The as-cast gives null for a null self or any other type, so the action is skipped
        /// without throwing.
        /// </summary>
        public static void As<TModel>(this object self, Action<TModel> action)
            where TModel : class
        {
            var model = self as TModel;
            if (model != null)
                action(model);
        }
        
        /// <summary>
        /// Only self reaches the action; other is only checked for null.
        /// </summary>
        public static void As<TModel>(this TModel self, TModel other, Action<TModel> action)
            where TModel : class
        {
            if (self != null && other != null)
                action(self);
        }
    }
}
