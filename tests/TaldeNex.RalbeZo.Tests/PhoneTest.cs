/*
 * Base class for the RalbeZo tests, with one storage directory per test instance. A later Start in
 * the same test meets whatever an earlier run cached, which the second-start and archive tests
 * need. Start disposes any running phone first. Dispose also resets the static MediaPlayer state.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using PhoneHost;
using Web.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TaldeNex.RalbeZo.Tests
{
    /// <summary>Starts RalbeZo on the phone host, with the web replacement and storage of its own.</summary>
    public abstract class PhoneTest : IDisposable
    {
        protected Phone Phone;
        protected readonly string Storage = Path.Combine(Path.GetTempPath(), "ralbezo-test-" + Guid.NewGuid());

        protected Phone Start(string launchQuery = null, WebReplacement web = null)
        {
            if (Phone != null) Phone.Dispose();
            Phone = new Phone("ralbezo", launchQuery, Storage, web);
            Phone.Start();
            return Phone;
        }

        /// <summary>Starts the app and waits out the splash.</summary>
        protected Phone StartOnMainPage()
        {
            Start();
            Phone.Wait(17);
            Assert.Equal("NotIsSplashVisible", State("SplashStates"));
            return Phone;
        }

        protected T Find<T>(string name) { return (T)Phone.Find(name); }

        protected string State(string group)
        {
            var page = Phone.Page;
            // Unlike the Neurons helper, this one searches the page itself too, and a group with
            // no current state gives null.
            var state = new FrameworkElement[] { page }.Concat(page.Descendants())
                .Select(e => e.GetValue(VisualStateManager.VisualStateGroupsProperty) as System.Collections.IList)
                .Where(g => g != null).SelectMany(g => g.Cast<VisualStateGroup>()).Single(g => g.Name == group).CurrentState;
            return state == null ? null : state.Name;
        }

        public void Dispose()
        {
            // MediaPlayer.State is static and tests set it to Playing, so it is put back to
            // Stopped for the next test.
            Microsoft.Xna.Framework.Media.MediaPlayer.State = Microsoft.Xna.Framework.Media.MediaState.Stopped;
            if (Phone != null) Phone.Dispose();
        }
    }
}
