/*
 * Static access point to one shared DI container: registrations, lookups and property injection
 * all go to the container held in a static field. Clear swaps in a fresh container and drops every
 * earlier registration, so anything registered before Clear must be registered again.
 */
using System;
using TaldeNex.Neurons.Services;
using TaldeNex.Neurons.Framework.Services;

namespace TaldeNex.Neurons.Framework
{
	public static class IoC
	{
		static IDIContainer container = new DIContainer();

		public static void Register<TFrom, TTo>() where TFrom : class where TTo : TFrom
		{
			container.Register<TFrom, TTo>();
		}

		public static void Register(Type from, Type to)
		{
			container.Register(from, to);
		}

		public static void Register(Type from, object instance)
		{
			container.RegisterInstance(from, instance);
		}

		public static T Get<T>() where T : class
		{
			T resolved = container.Resolve<T>();
			// IMessenger falls back to MVVM Light's default messenger when nothing is registered
			// for it; every other type returns the container's result unchanged.
			if (resolved == null && typeof(T) == typeof(GalaSoft.MvvmLight.Messaging.IMessenger))
				return (T)((object)GalaSoft.MvvmLight.Messaging.Messenger.Default);
			return resolved;
		}

		public static object Get(Type type)
		{
			return container.Resolve(type);
		}

		public static void Register<T>(T instance)
		{
			container.RegisterInstance(instance);
		}

		public static void BuildUp<T>(T t)
		{
			container.BuildUp(t);
		}

		public static void Clear()
		{
			container = new DIContainer();
		}

		public static bool IsRegistered(Type type)
		{
			return container.DoesRegistrationExist(type);
		}
	}
}
