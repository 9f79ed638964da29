/*
 * Checks two Neurons framework rules. DIContainer returns null for an interface that was never
 * registered and throws DuplicateRegistrationException when the same interface is registered
 * twice. VideoItemViewModel gets the same bare video ID from a watch address and from a tag-style
 * feed identifier.
 */
using System;
using TaldeNex.Neurons.Framework;
using TaldeNex.Neurons.Framework.Services;
using TaldeNex.Neurons.Pages.Main;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TaldeNex.Neurons.Tests
{
    public class FrameworkRulesTests
    {
        [Fact]
        public void Container_resolves_an_unregistered_interface_to_null_and_refuses_a_second_registration()
        {
            var container = new DIContainer();
            Assert.Null(container.Resolve<INetworkStatusProvider>());
            container.Register<INetworkStatusProvider, NetworkStatusProvider>();
            // A second registration of the same interface must throw rather than replace the first
            // one.
            Assert.Throws<DuplicateRegistrationException>(() => container.Register<INetworkStatusProvider, NetworkStatusProvider>());
        }

        [Theory]
        [InlineData("http://www.youtube.com/watch?v=GlUS6KE67Vs&feature=youtube_gdata", "GlUS6KE67Vs")]
        [InlineData("tag:youtube.com,2008:video:tEdVid00002", "tEdVid00002")]
        public void YouTube_id_comes_from_each_address_form(string address, string id)
        {
            Assert.Equal(id, new VideoItemViewModel(new Uri(address), "a title").YouTubeID);
        }
    }
}
