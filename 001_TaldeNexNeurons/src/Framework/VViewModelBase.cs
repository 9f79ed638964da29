/*
 * Base view model that gets the messenger and data service from IoC when it is constructed, so
 * both must already be registered before any view model is created. It adds expression-based
 * change notification, a visual-state name driven by boolean properties, a Data slot with an
 * override hook, and a helper that runs work on the UI thread.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System;
using TaldeNex.Neurons.Framework.Helpers;
using TaldeNex.Neurons.Framework.Services;
using System.Linq.Expressions;
using TaldeNex.Neurons.Services;

namespace TaldeNex.Neurons.Framework
{
    public class VViewModelBase : ViewModelBase
    {
        public VViewModelBase()
        {
            MessengerInstance = IoC.Get<IMessenger>();
            DataService = IoC.Get<IDataService>();
        }

        private string _state;
        public string CurrentStateName
        {
            get { return _state; }
            set
            {
                _state = value; 
                RaisePropertyChanged(() => CurrentStateName);
            }
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            this.RaisePropertyChanged(ExpressionHelper.GetMemberName(property));
        }

        /// <summary>
        /// Raises the change for the given property, then sets CurrentStateName, which raises a
        /// second change. For example, a property IsLoading with value false gives the state
        /// "NotIsLoading", and true gives "IsLoading".
        /// </summary>
        protected void RaisePropertyChangedAndUpdateVSM<T>(Expression<Func<T>> property, bool value)
        {
            string propertyName = ExpressionHelper.GetMemberName(property);
            this.RaisePropertyChanged(propertyName);
            if (value)
            {
                this.CurrentStateName = propertyName;
            }
            else
            {
                this.CurrentStateName = "Not" + propertyName;
            }
        }

        public bool IsInEmulator
        {
            get
            {
                // In design mode this returns false without touching IoC, so the designer does not
                // need an IDeviceHelper to be registered.
                if (!IsInDesignMode)
                {
                    return IoC.Get<IDeviceHelper>().GetIsInEmulator();
                }
                else
                {
                    return false;
                }
            }
        }

        private object _data;

        public object Data
        {
            get { return _data; }
            set 
            { 
                _data = value;
                // OnDataSet runs after every assignment, including null or the same value, so
                // overrides should handle both cases.
                OnDataSet();
            }
        }
        public virtual void OnDataSet()
        {

        }

        public void BeginInvokeOnUIThread(Action action)
        {
            System.Windows.Threading.Dispatcher dispatcher = System.Windows.Deployment.Current.Dispatcher;

            // On the UI thread the action runs at once, before this method returns. From any other
            // thread it is queued and this method returns before the action runs.
            if (!dispatcher.CheckAccess())
            {
                System.Windows.Deployment.Current.Dispatcher.BeginInvoke(action);
            }
            else
            {
                action.Invoke();
            }
        }

        private IDataService _dataService;


        [Dependency]
        public IDataService DataService
        {
            get { return _dataService; }
            set { _dataService = value; }
        }

        public void WithRssRootItem(Action<ServerModel.RssRootItem> action)
        {
            // This simply hands the action to the data service, which decides when it runs.
            DataService.WithRootRssItem(action);
        }
    }





}
