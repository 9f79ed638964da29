/*
 * Wraps one Ninject kernel for the whole app. Each Register or RegisterInstance call first checks
 * that the type has no explicit binding, then binds it to a class or to one fixed instance.
 * Resolve and BuildUp go straight to the kernel, so registrations must be in place before the
 * first resolve that needs them.
 */
using System;
using System.Linq;
using Ninject;

namespace TaldeNex.Neurons.Framework.Services
{
    /// <summary>
    /// Hands on to a Ninject kernel that injects properties marked [Dependency]. A class nobody
    /// registered is built on resolve; what cannot be built resolves to null.
    /// </summary>
    public class DIContainer : IDIContainer
    {
        private readonly IKernel _kernel = new StandardKernel(new NinjectSettings { InjectAttribute = typeof(DependencyAttribute) });

        public void Register<TFrom, TTo>() where TFrom : class where TTo : TFrom
        {
            Register(typeof(TFrom), typeof(TTo));
        }

        public void Register(Type from, Type to)
        {
            ThrowIfRegistered(from);
            _kernel.Bind(from).To(to);
        }

        public void RegisterInstance(Type type, object instance)
        {
            ThrowIfRegistered(type);
            _kernel.Bind(type).ToConstant(instance);
        }

        public void RegisterInstance<T>(T instance)
        {
            RegisterInstance(typeof(T), instance);
        }

        public T Resolve<T>() where T : class
        {
            return (T)Resolve(typeof(T));
        }

        public object Resolve(Type type)
        {
            return _kernel.TryGet(type);
        }

        public void BuildUp<T>(T instance)
        {
            _kernel.Inject(instance);
        }

        public bool DoesRegistrationExist(Type type)
        {
            // Ninject adds implicit bindings of its own when it builds an unregistered class on
            // resolve, so only Register or RegisterInstance count here. Without this filter,
            // resolving a type first would make a later Register of that type throw.
            return _kernel.GetBindings(type).Any(binding => !binding.IsImplicit);
        }

        private void ThrowIfRegistered(Type type)
        {
            if (DoesRegistrationExist(type))
                throw new DuplicateRegistrationException(type.FullName + " is already registered.");
        }
    }
}
