/*
 * Sets up the app's dependency container once and then starts every app service it finds. Init
 * sets a static flag and runs InitIoC before InitServices, so services are resolved only after all
 * bindings exist. InitIoC registers the default messenger and auto-binds each interface that has
 * exactly one implementing type in the scanned assemblies. It then binds IDataService to a
 * DataService instance. InitServices resolves each type that implements IAppService, rebinds it as
 * a constant and starts it.
 */
using System;
using System.Linq;
using System.Reflection;
using GalaSoft.MvvmLight.Messaging;
using TaldeNex.Neurons.Framework;
using TaldeNex.RalbeZo.Framework;
using TaldeNex.RalbeZo.Services;

namespace TaldeNex.RalbeZo.AppCore
{
    public static class Initializer
    {
        private static bool _isInitialized = false;
        /// <summary>
        /// Only the assembly that contains MainPage is scanned, for both interface auto-binding and
        /// service discovery.
        /// </summary>
        private static Assembly[] AllAssemblies = new[]
                                                                  {
                                                                      typeof (MainPage).Assembly
                                                                  };

        public static void Init()
        {
            if (!_isInitialized)
            {
                // The flag is set before the work, so a second or re-entrant call does nothing,
                // and a failed init is not retried.
                _isInitialized = true;
                InitIoC();
                InitServices();
            }
        }

        private static void InitServices()
        {
            foreach (var t in AllAssemblies.SelectMany(a => a.GetTypes()).Where(t => t.GetInterfaces().Contains(typeof(IAppService))))
            {
                // Resolving through the container rather than constructing directly lets the
                // service's own dependencies be injected.
                var instance = (IAppService)IoC.Get(t);
                // The container keeps the started service alive: the messenger holds its
                // recipients weakly.
                IoC.Register(t, instance);
                instance.StartService();
            }
        }

        private static void InitIoC()
        {
            IoC.Register((IMessenger)Messenger.Default);

            // IDataService is left out of the scan because it is bound explicitly on the next
            // line.
            AutoInitIoCForInterfacesWithOneSetupIn(AllAssemblies, typeof(IDataService));
            IoC.Register<IDataService>(new DataService());
        }

        private static void AutoInitIoCForInterfacesWithOneSetupIn(Assembly[] assemblies, params Type[] excludedInterfaces)
        {
            var interfacesToLookForOnly1ImplementorOf =
                assemblies.SelectMany(a => a.GetTypes()).Where(t => !excludedInterfaces.Any(ex => ex.FullName == t.FullName) && t.IsInterface);

            var implementorsToLookAt =
                assemblies.SelectMany(a => a.GetTypes()).Where(t => !t.IsInterface);

            foreach (var interfaceToCheckIfHasJust1Implementor in interfacesToLookForOnly1ImplementorOf)
            {
                var implementorsOfTheCurrentInterface = implementorsToLookAt.Where(t => t.GetInterfaces().Contains(interfaceToCheckIfHasJust1Implementor));
                // An interface with zero or several implementors stays unbound; for example, two
                // classes implementing one interface leave it unregistered.
                if (implementorsOfTheCurrentInterface.Count() == 1)
                {
                    // Bindings that already exist take precedence over the auto-discovered
                    // implementor.
                    if (!IoC.IsRegistered(interfaceToCheckIfHasJust1Implementor))
                    {
                        IoC.Register(interfaceToCheckIfHasJust1Implementor, implementorsOfTheCurrentInterface.Single());
                    }
                }
            }
        }
    }
}
