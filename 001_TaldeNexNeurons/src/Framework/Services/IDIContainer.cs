using System;

namespace TaldeNex.Neurons.Framework.Services
{
    /// <summary>
    /// The container behind IoC. Registering a type twice throws DuplicateRegistrationException.
    /// </summary>
    public interface IDIContainer
    {
        void Register<TFrom, TTo>() where TFrom : class where TTo : TFrom;
        void Register(Type from, Type to);
        void RegisterInstance(Type type, object instance);
        void RegisterInstance<T>(T instance);
        T Resolve<T>() where T : class;
        object Resolve(Type type);
        void BuildUp<T>(T instance);
        bool DoesRegistrationExist(Type type);
    }
}
