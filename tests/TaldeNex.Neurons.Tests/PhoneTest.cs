using System;
using System.IO;
using PhoneHost;
using Web.StandIn;
using Xunit;

namespace TaldeNex.Neurons.Tests
{
    /// <summary>Starts Neurons on the phone host, with the web replacement and storage of its own.</summary>
    public abstract class PhoneTest : IDisposable
    {
        protected Phone Phone;

        protected Phone Start(string launchQuery = null, WebReplacement web = null)
        {
            Phone = new Phone("neurons", launchQuery, Path.Combine(Path.GetTempPath(), "neurons-test-" + Guid.NewGuid()), web);
            Phone.Start();
            return Phone;
        }

        /// <summary>Starts the app and waits out the splash.</summary>
        protected Phone StartOnMainPage()
        {
            Start();
            Phone.Wait(13);
            Assert.Equal("/Pages/Main/MainPage.xaml", Phone.Page.Path);
            return Phone;
        }

        protected T Find<T>(string name) { return (T)Phone.Find(name); }

        public void Dispose()
        {
            if (Phone != null) Phone.Dispose();
        }
    }
}
