/*
 * Wraps a single shared Ninject kernel behind static methods for the whole app. Types can be bound
 * to other types or to constant instances, then resolved, or injected into existing objects. Clear
 * replaces the kernel, which discards every earlier binding.
 */
using System;
using GalaSoft.MvvmLight.Messaging;
using Ninject;
using Ninject.Parameters;

namespace TaldeNex.RalbeZo.Framework
{
    public static class IoC
    {
        private static StandardKernel container = new StandardKernel(); 

        public static void Register<TFrom, TTo>()
            where TFrom : class
            where TTo : TFrom
        {
            container.Bind<TFrom>().To<TTo>();
        }

        public static void Register(Type from, Type to)
        {
            container.Bind(from).To(to);
        }

        public static void Register(Type from, object instance)
        {
            container.Bind(from).ToConstant(instance);
        }

        public static T Get<T>()
            where T : class
        {
            T t = container.Get<T>();
            // For IMessenger only, a null result falls back to the default messenger.
            if (t == null && typeof(T)== typeof(IMessenger)) return (T)((object)Messenger.Default);
            return t;
        }

        public static object Get(Type type)
        {
            return container.Get(type);
        }

        public static void Register<T>(T instance)
        {
            container.Bind<T>().ToConstant(instance);
        }

        public static void BuildUp<T>(T t)
        {
            // Fills the injectable members of an object that was created outside the container.
            container.Inject(t);
        }

        public static void Clear()
        {
            container = new StandardKernel();
        }

        public static bool IsRegistered(Type type)
        {
            // The request accepts any binding, passes no parameters and is neither optional nor
            // unique, so this checks only whether the type can be resolved at all.
            return container.CanResolve(container.CreateRequest(type, binding => { return true; }, new IParameter[0], false, false));
        }
    }
}
