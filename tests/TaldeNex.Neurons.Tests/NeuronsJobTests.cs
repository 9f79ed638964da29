/*
 * Drives the Neurons app end to end on the phone host, the way a user would. Each test starts it
 * through PhoneTest, then taps, types, presses app bar buttons, waits, goes back or tombstones. It
 * then checks page paths, visual states, list containers, web requests, message boxes and the
 * media hub. Expected titles and counts come from the feed data the web replacement serves. The
 * last test runs the host in a separate process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Devices;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Microsoft.SilverlightMediaFramework.Core;
using Microsoft.SilverlightMediaFramework.Plugins.Primitives;
using Xunit;

namespace TaldeNex.Neurons.Tests
{
    /// <summary>Each job of the Neurons app, run from its start as a user runs it.</summary>
    public class NeuronsJobTests : PhoneTest
    {
        /// <summary>
        /// Searches every descendant of page, but not page itself, for attached VisualStateGroups
        /// and returns the current state name of the group called group. Single throws when no
        /// group or several groups carry that name, and a group with no current state throws on the
        /// final .Name.
        /// </summary>
        private static string State(FrameworkElement page, string group)
        {
            return page.Descendants().Select(e => e.GetValue(VisualStateManager.VisualStateGroupsProperty) as System.Collections.IList)
                .Where(g => g != null).SelectMany(g => g.Cast<VisualStateGroup>()).Single(g => g.Name == group).CurrentState.Name;
        }

        [Fact]
        public void Splash_plays_then_the_channels_show_even_after_a_garbage_collection()
        {
            Start();
            Assert.Equal(MediaElementState.Playing, Find<MediaElement>("mediaElement").CurrentState);
            Assert.Equal("IsSplashPlaying", State(Phone.Page, "SplashAnimationStates"));
            // Tapping the splash switches LoadingStates to IsLoading while the splash page stays
            // on screen, as the check after 11 seconds confirms.
            Phone.Tap("LayoutRoot");
            Assert.Equal("IsLoading", State(Phone.Page, "LoadingStates"));

            // The services that Initializer started must still hear the navigation message.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // The page is still the splash at 11 seconds and is the main page at 13, so the
            // navigation must land inside that two-second window.
            Phone.Wait(11);
            Assert.Equal("/Pages/Splash/SplashPage.xaml", Phone.Page.Path);
            Phone.Wait(2);
            Assert.Equal("/Pages/Main/MainPage.xaml", Phone.Page.Path);
        }

        [Fact]
        public void The_four_channels_list_their_videos_with_the_launch_video_first_in_ScienceDump()
        {
            StartOnMainPage();
            Assert.Equal("NotIsLoading", State(Phone.Page, "LoadingStates"));
            Assert.Equal(Visibility.Collapsed, Find<ProgressBar>("loadingProgressBar").Visibility);
            var ted = Find<ListBox>("tedListBox");
            // Each tedListBox container must hold exactly one TextBlock, its title, or Single
            // throws.
            Assert.Equal(new[] { "Why we dream of flying machines", "The hidden life of city rivers", "Flying with bees: what insects teach" },
                ted.Containers.Select(c => c.Descendants().OfType<TextBlock>().Single().Text));
            Assert.True(ted.Containers[0].Descendants().OfType<Image>().Single().Source != null, "the thumbnail is loaded");
            Assert.Equal(2, Find<ListBox>("rsaList").Containers.Count);
            Assert.Equal(2, Find<ListBox>("foraList").Containers.Count);
            var science = Find<ListBox>("sciencedumpList");
            Assert.Equal(3, science.Containers.Count);
            // The first sciencedumpList entry must be the launch video, matched by the start of
            // its title.
            Assert.StartsWith("Stephen Fry", science.Containers[0].Descendants().OfType<TextBlock>().Single().Text);
        }

        [Fact]
        public void A_video_opens_plays_and_goes_on_the_media_hub()
        {
            StartOnMainPage();
            // Index 1 is the second tedListBox entry; the expected stream address carries the same
            // ID as the tag identifier in FrameworkRulesTests.
            Phone.Tap("tedListBox", 1);
            Assert.Equal("/Pages/VideoPlayer/VideoPlayerPage.xaml", Phone.Page.Path);
            var player = Find<SMFPlayer>("smfPlayer");
            Assert.Equal(MediaPluginState.Playing, player.PlayState);
            Assert.Equal("rtsp://v1.cache.youtube.example/tEdVid00002/video.3gp", player.Playlist.Single().MediaSource.OriginalString);
            // The hub entry is titled with the app and channel names, while the video's own title
            // travels in PlayerContext under historyTitle.
            Assert.Equal("Neurons - TED Talks", MediaHistory.Instance.RecentPlays.Single().Title);
            Assert.Equal("The hidden life of city rivers", MediaHistory.Instance.NowPlaying.PlayerContext["historyTitle"]);
            // The picture written for the hub must be between 1 and 16383 bytes, and InRange
            // includes both bounds.
            Assert.InRange(MediaHistory.Instance.NowPlaying.ImageStream.Length, 1, 16383);

            Phone.Back();
            Phone.Tap("sciencedumpList", 0);
            Assert.Equal(MediaPluginState.Playing, Find<SMFPlayer>("smfPlayer").PlayState);
            Assert.Equal("rtsp://v1.cache.youtube.example/6Tn3-eB_hcQ/video.3gp", Find<SMFPlayer>("smfPlayer").Playlist.Single().MediaSource.OriginalString);

            // A video without a large picture plays too, and is not put on the media hub.
            Phone.Back();
            Phone.Tap("rsaList", 1);
            Assert.True(Phone.IsRunning);
            Assert.Equal(MediaPluginState.Playing, Find<SMFPlayer>("smfPlayer").PlayState);
            // Only two plays were recorded, the tedListBox and sciencedumpList videos, so this one
            // without a large picture was left off the hub.
            Assert.Equal(2, MediaHistory.Instance.RecentPlays.Count);
        }

        /// <summary>
        /// Each row gives the search button, the page title it must show, the typed text, the
        /// identifier the request must carry and the result count. FLYING still finds the two
        /// titles containing flying or Flying. The same word finds nothing on the foraSearchButton
        /// channel, so results are per channel.
        /// </summary>
        [Theory]
        [InlineData("tedSearchButton", "Search TED", "FLYING", "neuron=tedtalksdirector", 2)]
        [InlineData("rsaSearchButton", "Search RSA", "schools", "neuron=theRSAorg", 1)]
        [InlineData("foraSearchButton", "Search FORA.tv", "flying", "neuron=ForaTv", 0)]
        [InlineData("foraSearchButton", "Search FORA.tv", "R&D", "neuron=ForaTv", 1)]
        public void A_channel_is_searched_with_its_own_identifier(string button, string title, string text, string identifier, int found)
        {
            StartOnMainPage();
            Phone.Tap(button);
            Phone.Wait(1);
            Assert.Equal("/Pages/Search/SearchPage.xaml", Phone.Page.Path);
            Assert.Equal(title, Find<TextBlock>("PageTitle").Text);
            Phone.Type("searchTextBox", text, true);
            // WebUtility.UrlEncode turns R&D into R%26D, so the ampersand must reach the request
            // escaped inside the searchString value, not as a new parameter.
            Assert.Contains(Phone.Web.Requests, url => url.Contains(identifier) && url.Contains("searchString=" + System.Net.WebUtility.UrlEncode(text)));
            Assert.Equal(found, Find<ListBox>("searchResultsList").Containers.Count);
            Assert.Equal(found > 0 ? "HasSearchResults" : "NotHasSearchResults", State(Phone.Page, "SearchResultsStates"));
            Assert.Equal(found > 0 ? Visibility.Collapsed : Visibility.Visible, Find<TextBlock>("noSearchResultsText").Visibility);
        }

        [Fact]
        public void A_search_result_opens_in_the_player_and_cancel_goes_back()
        {
            StartOnMainPage();
            Phone.Tap("tedSearchButton");
            Phone.Wait(1);
            // Here the text is typed with false, and the search is started from the first app bar
            // button before a result is tapped.
            Phone.Type("searchTextBox", "rivers", false);
            Phone.AppBar(0);
            Phone.Tap("searchResultsList", 0);
            Assert.Equal("The hidden life of city rivers", Find<SMFPlayer>("smfPlayer").Playlist.Single().Title);
            Phone.Back();
            // Back from the player lands on the search page, whose second app bar button (cancel)
            // leads to the main page.
            Phone.AppBar(1);
            Assert.Equal("/Pages/Main/MainPage.xaml", Phone.Page.Path);
        }

        [Fact]
        public void A_failed_search_tells_the_user()
        {
            StartOnMainPage();
            Phone.Tap("tedSearchButton");
            Phone.Wait(1);
            // Disposing the web replacement after the search page has opened makes only the search
            // request fail.
            Phone.Web.Dispose();
            Phone.Type("searchTextBox", "rivers", true);
            Phone.Wait(31);
            Assert.Contains(MessageBox.Shown, m => m.StartsWith("DON'T PANIC!: We couldn't get your search results."));
            Assert.Equal("NotIsLoading", State(Phone.Page, "LoadingStates"));
        }

        [Fact]
        public void Feedback_opens_the_mail_composer_and_the_website_opens_the_browser()
        {
            StartOnMainPage();
            Phone.Tap("feedbackButton");
            var mail = EmailComposeTask.Opened.Last();
            Assert.Equal("feedback@neurons.example", mail.To);
            Assert.Equal("Neurons V1.0 feedback", mail.Subject);
            Phone.Tap("websiteButton");
            Assert.Equal("http://www.neurons.example/", WebBrowserTask.Opened.Last());
        }

        [Fact]
        public void Started_from_the_media_hub_the_video_plays_without_being_written_again_and_one_without_a_stream_says_so()
        {
            // The launch query imitates a media hub start: history=True with the title and a
            // URL-encoded tag identifier. After 13 seconds the player page must be open.
            Start("history=True&historyTitle=The%20hidden%20life%20of%20city%20rivers&historyYouTubeUrl=tag%3Ayoutube.com%2C2008%3Avideo%3AtEdVid00002");
            Phone.Wait(13);
            Assert.Equal("/Pages/VideoPlayer/VideoPlayerPage.xaml", Phone.Page.Path);
            var player = Find<SMFPlayer>("smfPlayer");
            Assert.Equal(MediaPluginState.Playing, player.PlayState);
            Assert.Equal("The hidden life of city rivers", player.Playlist.Single().Title);
            // RecentPlays stays empty, so a play started from the hub is not recorded a second
            // time.
            Assert.Empty(MediaHistory.Instance.RecentPlays);

            // PhoneTest.Start does not dispose a running phone, so the first one is disposed here
            // before the second start replaces the Phone field.
            Phone.Dispose();
            // This watch address names an ID for which no stream is found, so the player must end
            // in the failure message box.
            Start("history=True&historyTitle=Gone&historyYouTubeUrl=http%3A%2F%2Fwww.youtube.com%2Fwatch%3Fv%3DnoSuchVid01");
            Phone.Wait(13);
            Assert.Contains("Video play failure: Please contact app developer.", MessageBox.Shown);
        }

        [Fact]
        public void Search_and_the_playing_video_come_back_after_the_phone_ends_the_app()
        {
            StartOnMainPage();
            Phone.Tap("tedSearchButton");
            Phone.Wait(1);
            Phone.Type("searchTextBox", "flying", true);
            // After Tombstone and Activate, the typed text, both results and the hidden no-results
            // text must all come back.
            Phone.Tombstone();
            Phone.Activate();
            Assert.Equal("flying", Find<TextBox>("searchTextBox").Text);
            Assert.Equal(2, Find<ListBox>("searchResultsList").Containers.Count);
            Assert.Equal(Visibility.Collapsed, Find<TextBlock>("noSearchResultsText").Visibility);

            Phone.Tap("searchResultsList", 0);
            // Thirty seconds of playback before the second tombstone is the position that must be
            // restored, exactly 30 seconds.
            Phone.Wait(30);
            Phone.Tombstone();
            Phone.Activate();
            Assert.Equal(MediaPluginState.Playing, Find<SMFPlayer>("smfPlayer").PlayState);
            Assert.Equal("Why we dream of flying machines", Find<SMFPlayer>("smfPlayer").Playlist.Single().Title);
            Assert.Equal(TimeSpan.FromSeconds(30), Find<SMFPlayer>("smfPlayer").PlaybackPosition);
            Phone.Back();
            Assert.Equal("/Pages/Search/SearchPage.xaml", Phone.Page.Path);
            Assert.Equal("flying", Find<TextBox>("searchTextBox").Text);
        }

        [Fact]
        public void Without_the_feed_the_user_is_told_and_the_channels_stay_empty()
        {
            // A fresh empty directory gives a web replacement with nothing to serve, so the feed
            // request fails.
            var empty = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "neurons-no-feed-" + Guid.NewGuid())).FullName;
            using (var web = new Web.StandIn.WebReplacement(empty))
            {
                Start(web: web);
                Phone.Wait(13);
                Assert.Contains("DON'T PANIC!: We couldn't get the videos. We're very sad about it. Please try again later.", MessageBox.Shown);
                Assert.Empty(Find<ListBox>("tedListBox").Containers);
            }
        }

        [Fact]
        public void Offline_the_app_says_so_and_closes()
        {
            // A network namespace of its own: only loopback, which the phone does not count.
            var host = Path.Combine(AppContext.BaseDirectory, "PhoneHost.dll");
            // unshare -n runs the host in a new network namespace where only loopback is brought
            // up, and dotnet runs PhoneHost.dll for the neurons app. This needs the unshare and ip
            // tools and the right to create namespaces.
            var start = new ProcessStartInfo("unshare", "-n sh -c \"ip link set lo up && exec dotnet '" + host + "' neurons\"")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false
            };
            using (var process = Process.Start(start))
            {
                // The show command is written and the input closed, so the host receives no
                // further commands.
                process.StandardInput.WriteLine("show");
                process.StandardInput.Close();
                // Reading all output before WaitForExit keeps a full output pipe from blocking the
                // child while this process waits.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Contains("message box [DON'T PANIC!] You are not connected via 3G or WiFi.", output);
                Assert.Contains("app closed", output);
                Assert.Contains("screen: (no app)", output);
            }
        }
    }
}
