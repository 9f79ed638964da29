/*
 * Sets up the app's IoC container and then starts its services, running at most once per process.
 * InitIoC registers the default messenger, then maps every interface that has exactly one
 * implementing type in the scanned assembly, then registers a DataService instance. InitServices
 * then finds each type that implements IAppService, resolves it from the container, registers that
 * instance and calls StartService on it. Services are resolved only after the container is filled,
 * so their dependencies must be registered before they can be built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TaldeNex.Neurons.Services;
using GalaSoft.MvvmLight.Messaging;

namespace TaldeNex.Neurons.Framework.AppSpecific
{
    public static class Initializer
    {
        /// <summary>
        /// The flag is set before any setup runs, so a second call to Init returns at once, even
        /// one made while setup is still running.
        /// </summary>
        private static bool _isInitialized = false;
        public static void Init()
        {
            if (!_isInitialized)
            {
                _isInitialized = true;
                InitIoC();
                InitServices();
            }
        }

        private static void InitServices()
        {
            // get all Services classes
            IEnumerable<Type> serviceTypes = from a in AllAssemblies
                                             from type in a.GetTypes()
                                             where type.GetInterfaces().Contains(typeof(IAppService))
                                             select type;

            // initialize all Services.
            foreach (var serviceType in serviceTypes)
            {
                var service = ((IAppService)IoC.Get(serviceType));
                // The container keeps the started service alive: the messenger holds its
                // recipients weakly.
                IoC.Register(serviceType, service);
                // StartService is called only after the resolved instance has been registered
                // under its own type.
                service.StartService();
            }   
        }

		/// <summary>
		/// Only types in the assembly that defines MainPage are scanned, both to find services and
		/// to auto-register interfaces.
		/// </summary>
		private static Assembly[] AllAssemblies = new Assembly[] {
			typeof(MainPage).Assembly
		};

        private static void InitIoC()
        {
            // first register the messenger
            IoC.Register<IMessenger>(Messenger.Default);

            // then auto initialize all interfaces which have only 1 implementation
            AutoInitIoCForInterfacesWithOneSetupIn(AllAssemblies, typeof(IDataService));

            // and finally initialize what we need to
        	IoC.Register<IDataService>(new DataService());
        }


        /// <summary>
        /// Automatically registers interfaces in IoC IF there is ONLY 1 object that implements this interface
        /// </summary>
        private static void AutoInitIoCForInterfacesWithOneSetupIn(Assembly[] assemblies, params Type[] excludedInterfaces)
        {
            var interfacess = from a in assemblies
                              from t in a.GetTypes()
                              where t.IsInterface
                              where !excludedInterfaces.Any(ex => ex.FullName == t.FullName) 
                              select t;

            // Every non-interface type counts here, so an abstract class that implements an
            // interface adds to its implementor count.
            var objectsList = from a in assemblies
                        from t in a.GetTypes()
                        where !t.IsInterface
                        select t;

            foreach (var interfaceToCheckIfHasJust1Implementor in interfacess)
            {
                var implementors = from t in objectsList
                                                          where t.GetInterfaces().Contains(interfaceToCheckIfHasJust1Implementor)
                                                          select t;

                // If an interface has exactly one implementing class, it is mapped to that class.
                // If it has none or two, it is skipped and must be registered by hand. An
                // interface that is already registered keeps its existing mapping.
                if (implementors.Count() == 1)
                {
                    if (!IoC.IsRegistered(interfaceToCheckIfHasJust1Implementor))
                    {
                        IoC.Register(interfaceToCheckIfHasJust1Implementor, implementors.Single());
                    }
                }
            }
        }
    }
}
