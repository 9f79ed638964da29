/*
 * Base view model for the app's pages and items. It gets its messenger and data service from IoC,
 * and publishes a visual-state name that BasePage binds to VSM.StateNameProperty. Data can be
 * tombstoned automatically: on deactivation it is written to PhoneApplicationService state as
 * JSON, and it is read back during construction and on activation messages. Individual properties
 * can be stored the same way under "TypeName.Property" keys. The class also offers UI-thread
 * dispatch helpers and RelayCommands for sharing, feedback email and web navigation. Sharing works
 * through whichever of the view model or its Data implements IShareableOnSocialNetworks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using TaldeNex.RalbeZo.Framework;
using TaldeNex.RalbeZo.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using TaldeNex.Neurons.Framework.Helpers;
using TaldeNex.Neurons.Framework.Messages;
using TaldeNex.Neurons.Framework.Navigation;
using TaldeNex.Neurons.Framework.Services;
using Microsoft.Phone.Shell;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using TaldeNex.RalbeZo.AppCore;
using Microsoft.Phone.Tasks;
using Microsoft.Phone;



namespace TaldeNex.Neurons.Framework
{
	public class VViewModelBase : ViewModelBase
	{
		private string _state;
		/// <summary>
		/// Bound by BasePage to the visual state manager, so setting it switches the page's visual
		/// state.
		/// </summary>
		public string CurrentStateName
		{
			get { return _state; }
			set
			{
				_state = value;
				RaisePropertyChanged(() => CurrentStateName);
			}
		}

		[SuppressMessage("Microsoft.Naming", "CA1714:FlagsEnumsShouldHavePluralNames")]
		protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
		{
			this.RaisePropertyChanged(ExpressionHelper.GetMemberName(property));
		}

		/// <summary>
		/// Raises the change and sets the visual state from the property name. For example,
		/// IsLoading with false gives the state "NotIsLoading".
		/// </summary>
		[SuppressMessage("Microsoft.Naming", "CA1714:FlagsEnumsShouldHavePluralNames")]
		protected void RaisePropertyChangedAndUpdateVSM<T>(Expression<Func<T>> property, bool value)
		{
			var propertyName = ExpressionHelper.GetMemberName(property);
			this.RaisePropertyChanged(propertyName);

			if (value)
				CurrentStateName = propertyName;
			else
				CurrentStateName = "Not" + propertyName;


		}

		public VViewModelBase()
			: base()
		{
			// Injected first: restoring tombstoned Data below runs OnDataSet, which uses them.
			IoC.BuildUp(this);
            MessengerInstance = IoC.Get<IMessenger>();
			DataService = IoC.Get<IDataService>();

			// The restore check runs at construction and on every later activation message. Both
			// subscriptions hold this instance in the messenger.
			MessengerInstance.Register<ApplicationActivatedMessage>(this, (msg) => CheckOnApplicationActivated());
			// This virtual call runs before any derived constructor body. Overrides of the
			// tombstone properties must therefore not depend on fields that derived constructors
			// set.
			CheckOnApplicationActivated();
			MessengerInstance.Register<ApplicationDeactivatedMessage>(this, OnApplicationDeactivated);
		}

		
		

		/// <summary>
		/// Returns false in design mode without resolving IDeviceHelper, so designers need no
		/// registration.
		/// </summary>
		public bool IsInEmulator
		{
			get
			{
				if (IsInDesignMode)
					return false;
				else
					return IoC.Get<IDeviceHelper>().GetIsInEmulator();
			}
		}

		private object _data;
		public object Data
		{
			get { return _data; }
			// Every assignment calls OnDataSet, including a null value, the same value again, and
			// restores from tombstone state.
			set
			{
				_data = value;
				OnDataSet();
			}
		}

		public virtual void OnDataSet()
		{
		}

		
		

		/// <summary>
		/// Always queues the action, even when already on the UI thread.
		/// </summary>
		public void BeginInvokeOnUIThreadAtEndOfQueue(Action action)
		{
			Deployment.Current.Dispatcher.BeginInvoke(action);
		}

		/// <summary>
		/// Runs the action inline when already on the UI thread and queues it otherwise, so it may
		/// complete before this method returns.
		/// </summary>
		public void BeginInvokeOnUIThread(Action action)
		{
			System.Windows.Threading.Dispatcher dispatcher = Deployment.Current.Dispatcher;
			if (!dispatcher.CheckAccess())
				Deployment.Current.Dispatcher.BeginInvoke(action);
			else
				action();
		}

		[IgnoreDataMember]
		public IDataService DataService { get; set; }

		public void WithRootModel(Action<RootModel> action)
		{
			DataService.WithRootModel(action);
		}


        public virtual void OnNavigatedFrom(NavigationEventArgs navigationEventArgs)
        {
        }

        public virtual void OnNavigatedTo(NavigationEventArgs navigationEventArgs)
		{
        }


        /// <summary>
        /// The key is the runtime type's simple name plus ".Data", for example
        /// "PhotoItemViewModel.Data".
        /// </summary>
        protected virtual void OnApplicationDeactivated(ApplicationDeactivatedMessage obj)
		{
			if (IsAutomaticallyTombstoneAndRestoreViewModel)
				PhoneApplicationService.Current.State[GetType().Name + ".Data"] = Data.ToJsonString();
		}
		protected virtual void CheckOnApplicationActivated()
		{
			if (IsAutomaticallyTombstoneAndRestoreViewModel)
				if (PhoneApplicationService.Current.State.ContainsKey(GetType().Name + ".Data"))
				{
					var jsonValue = (string)PhoneApplicationService.Current.State[GetType().Name + ".Data"];
					// Overrides that turn on automatic tombstoning must also supply the type used
					// to deserialize the JSON.
					Data = jsonValue.FromJsonString(AutomaticallyTombstoneAndRestoreViewModelType);

				}
		}

		protected void WriteStateForProperty<T>(string properyName, T value)
		{
			PhoneApplicationService.Current.State[GetType().Name + "." + properyName] = value.ToJsonString();
		}

		/// <summary>
		/// Reading removes the key, so each stored value can be read only once. A second read
		/// indexes a missing key and throws. Check CanReadStateForProperty first.
		/// </summary>
		protected T ReadStateForProperty<T>(string propertyName)
		{
			var jsonValue = (string)PhoneApplicationService.Current.State[GetType().Name + "." + propertyName];
			var value = (T)jsonValue.FromJsonString(typeof(T));
			PhoneApplicationService.Current.State.Remove(GetType().Name + "." + propertyName);
			return value;
		}

		protected bool CanReadStateForProperty(string propertyName)
		{
			return PhoneApplicationService.Current.State.ContainsKey(GetType().Name + "." + propertyName);
		}



		protected virtual bool IsAutomaticallyTombstoneAndRestoreViewModel { get { return false; } }
		protected virtual Type AutomaticallyTombstoneAndRestoreViewModelType { get { return null; } }

		public virtual void OnBackkeyPress(System.ComponentModel.CancelEventArgs cancelEventArgs)
		{ }

		/// <summary>
		/// Prefers the view model itself, then its Data. Otherwise it throws, and that happens when
		/// a share command executes, not when it is bound.
		/// </summary>
		public IShareableOnSocialNetworks ShareableOnSocialNetwroks
		{
			get
			{
				if (this is IShareableOnSocialNetworks)
					return this as IShareableOnSocialNetworks;
				else if (Data is IShareableOnSocialNetworks)
					return Data as IShareableOnSocialNetworks;
				else
					throw new Exception(GetType().Name + " does not support social network sharing");
			}
		}


		/// <summary>
		/// Each get builds a new command, and the service and shareable are resolved only on
		/// execution.
		/// </summary>
		public ICommand ShareOnTwitter
		{
			get
			{

				return new RelayCommand(() => IoC.Get<ISocialShareService>().ShareOnTwitter(ShareableOnSocialNetwroks));
			}
		}
		public ICommand ShareOnFacebook
		{
			get
			{
				return new RelayCommand(() => IoC.Get<ISocialShareService>().ShareOnFacebook(ShareableOnSocialNetwroks));
			}
		}
		public ICommand ShareViaEmail
		{
			get
			{
				return new RelayCommand(() => IoC.Get<ISocialShareService>().ShareViaEmail(ShareableOnSocialNetwroks));
			}
		}

		public ICommand SendEmailToDeveloper
		{
			get { return new RelayCommand(() =>  IoC.Get<ITaskInvoker>().SendEmail("feedback@newsapp.example","RalbeZo V1.0 feedback", "Hi Sam, I'm using RalbeZo V1.0 and I'd just like to say that...")); }
		}

		/// <summary>
		/// The command parameter must be an absolute URI string. A relative or malformed value
		/// makes the Uri constructor throw before any message is sent.
		/// </summary>
		public ICommand GoToWebsite
		{
			get { return new RelayCommand<string>((arg) => MessengerInstance.Send(new NavigateToMessage(PageSources.WebBrowserPage, new Uri(arg, UriKind.Absolute)))); }
		}

		protected bool IsAttachedToViewAsDataContext { get; set; }

		/// <summary>
		/// BasePage calls this after setting DataContext. Overrides should call base so that the
		/// flag is set.
		/// </summary>
		public virtual void OnAfterAttachedToViewAsDataContext()
		{
			IsAttachedToViewAsDataContext = true;
		}


	}
}
