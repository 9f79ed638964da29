/*
 * View model for the in-app browser page. Its navigation data is a Uri: OnDataSet copies it into
 * CurrentSource, and every assignment to CurrentSource raises PropertyChanged and then checks the
 * address against the share-completion and login-failure addresses, showing a message box and
 * sending NavigateBackMessage when one matches. When the application is deactivated, Data is saved
 * in the phone's state under a fixed key, and a new instance restores and removes it in its
 * constructor.
 */
using System;
using System.Collections.Generic;

using Microsoft.Phone.Shell;
using TaldeNex.Neurons.Framework.Messages;
using TaldeNex.Neurons.Framework;
using System.Windows;
using TaldeNex.Neurons.Framework.Navigation;

namespace TaldeNex.Neurons.Pages.WebBrowser
{
    public class WebBrowserViewModel : TaldeNex.Neurons.Framework.VViewModelBase
    {
        private Uri _currentSource;

        public string twitterSuccessfulShareUrl = "http://m.twitter.com/share/complete";

        public string twitterLoginFailUri = "res://ieframe.dll/http_default.htm#http://m.twitter.com/share";

        public string facebookSuccessfulShareUrl = "http://m.facebook.com/profile.php?posted_id=";

        public WebBrowserViewModel()
        {
            // BuildUp runs first so the injected DialogService is in place before any state is
            // restored or any address is checked.
            IoC.BuildUp(this);

            this.MessengerInstance.Register<ApplicationDeactivatedMessage>(this, OnApplicationDecativated);

            CheckForApplicationActivated();
        }

        void CheckForApplicationActivated()
        {
            if (PhoneApplicationService.Current.State.ContainsKey("WebBrowserViewModel.Data"))
            {

                Uri item = (Uri)PhoneApplicationService.Current.State["WebBrowserViewModel.Data"];
                // A stored null is neither applied nor removed, so that key stays in the state.
                if (item != null)
                {
                    Data = item;
                    PhoneApplicationService.Current.State.Remove("WebBrowserViewModel.Data");
                }
            }
        }

        void OnApplicationDecativated(ApplicationDeactivatedMessage obj)
        {

            // Overwrites any value saved earlier; a null Data is saved as well.
            PhoneApplicationService.Current.State["WebBrowserViewModel.Data"] = Data;
        }

        public override void OnDataSet()
        {
            CurrentSource = RealData;
        }

        public Uri RealData
        {
            get
            {
                // The cast throws if Data holds anything other than a Uri.
                return (Uri)Data;
            }
        }

        public Uri CurrentSource
        {
            get
            {
                return _currentSource;
            }
            set
            {
                _currentSource = value;
                RaisePropertyChanged(() => CurrentSource);
                OnCurrentSourceChanged();
            }
        }


        [Dependency]
        public IDialogService DialogService { get; set; }

        private void OnCurrentSourceChanged()
        {
            if (CurrentSource == null) return;
            // Both share checks match a substring, so extra text after the known address still
            // counts, while the login-failure check needs the whole address to be equal; only the
            // first branch that matches runs.
            if (CurrentSource.OriginalString.Contains(twitterSuccessfulShareUrl))
            {
                DialogService.ShowMessageBox("Tweet successfully posted.", "Hooray!", MessageBoxButton.OK);
                MessengerInstance.Send(new NavigateBackMessage());
            }
            else if (CurrentSource.OriginalString.Contains(facebookSuccessfulShareUrl))
            {
                DialogService.ShowMessageBox("Facebook link successfully posted.", "Hooray!", MessageBoxButton.OK);
                MessengerInstance.Send(new NavigateBackMessage());
            }
            else if (CurrentSource.OriginalString == twitterLoginFailUri)
            {
                DialogService.ShowMessageBox("Wrong twitter user name or password.", "Try again!", MessageBoxButton.OK);
                MessengerInstance.Send(new NavigateBackMessage());
            }
        }

    }
}
