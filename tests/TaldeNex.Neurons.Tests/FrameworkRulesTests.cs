using System;
using System.Threading;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using TaldeNex.Neurons;
using TaldeNex.Neurons.Framework;
using TaldeNex.Neurons.Framework.Services;
using TaldeNex.Neurons.Pages.Main;
using TaldeNex.Neurons.ServerModel;
using TaldeNex.Neurons.Services;
using Web.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TaldeNex.Neurons.Tests
{
    public class FrameworkRulesTests
    {
        public class Needs { }

        public class Consumer
        {
            [Dependency] public Needs Needs { get; set; }
            [Dependency] public INetworkStatusProvider Network { get; set; }
        }

        [Fact]
        public void Container_builds_unregistered_classes_injects_dependencies_and_refuses_a_second_registration()
        {
            var container = new DIContainer();
            Assert.Null(container.Resolve<INetworkStatusProvider>());
            container.Register<INetworkStatusProvider, NetworkStatusProvider>();

            var resolved = container.Resolve<Consumer>();
            Assert.NotNull(resolved.Needs);
            Assert.IsType<NetworkStatusProvider>(resolved.Network);

            var builtUp = new Consumer();
            container.BuildUp(builtUp);
            Assert.NotNull(builtUp.Needs);

            Assert.False(container.DoesRegistrationExist(typeof(Consumer)));
            container.RegisterInstance(typeof(Consumer), builtUp);
            Assert.Same(builtUp, container.Resolve<Consumer>());
            Assert.Throws<DuplicateRegistrationException>(() => container.Register<INetworkStatusProvider, NetworkStatusProvider>());
            Assert.Throws<DuplicateRegistrationException>(() => container.RegisterInstance(builtUp));
        }

        [Theory]
        [InlineData("http://www.youtube.com/watch?v=GlUS6KE67Vs&feature=youtube_gdata", "GlUS6KE67Vs")]
        [InlineData("http://gdata.youtube.com/feeds/api/videos/tEdVid00001", "tEdVid00001")]
        [InlineData("tag:youtube.com,2008:video:tEdVid00002", "tEdVid00002")]
        public void YouTube_id_comes_from_each_address_form(string address, string id)
        {
            Assert.Equal(id, new VideoItemViewModel(new Uri(address), "a title").YouTubeID);
        }

        [Fact]
        public void Data_service_hands_the_feed_to_actions_registered_before_and_after_it_arrives()
        {
            Deployment.Reset();
            using (var web = new WebReplacement())
            {
                web.UseAsProxy();
                IoC.Clear();
                IoC.Register<IMessenger>(new Messenger());
                IoC.Register<INetworkStatusProvider, NetworkStatusProvider>();
                IoC.Register<IWebRequestMaker, WebRequestMaker>();
                IoC.Register<IDialogService, DialogService>();
                var service = new DataService();

                RssRootItem before = null, after = null;
                // From a worker thread, as the main page does.
                var worker = new Thread(() => service.WithRootRssItem(root => before = root));
                worker.Start();
                worker.Join();
                GC.Collect();
                Deployment.Current.Dispatcher.Settle(TimeSpan.FromMilliseconds(200), () => web.IsBusy);

                Assert.NotNull(before);
                Assert.Contains(before.Items, item => item.IsTED);
                service.WithRootRssItem(root => after = root);
                Assert.Same(before, after);
                Assert.Single(web.Requests);
            }
        }
    }
}
