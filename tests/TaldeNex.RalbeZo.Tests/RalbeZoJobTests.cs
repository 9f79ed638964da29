/*
 * Drives the RalbeZo news app end to end on the phone host. Each test starts it through PhoneTest
 * and acts as a user with taps, app bar presses, browsing, waits, back and tombstoning. It then
 * checks page paths, visual states, list texts, printed host lines, message boxes, the media hub,
 * the XNA music state and saved pictures. Texts and AppBarItem read lists and app bar entries, and
 * WaitForTheSound paces the read-aloud test by the sound length the host prints. Storage lives as
 * long as the test, so several tests start the app twice to see what the first run cached.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Devices;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Microsoft.SilverlightMediaFramework.Core;
using Microsoft.SilverlightMediaFramework.Plugins.Primitives;
using Microsoft.Xna.Framework.Media;
using Web.StandIn;
using Xunit;

namespace TaldeNex.RalbeZo.Tests
{
    /// <summary>Each job of the RalbeZo app, run from its start as a user runs it.</summary>
    public class RalbeZoJobTests : PhoneTest
    {
        private static string[] Texts(ItemsControl list)
        {
            // Joins with " | " the text of the container itself, if it is a TextBlock, and of
            // every TextBlock below it. An item with one text block yields just that text, which
            // is why the expected arrays hold plain titles.
            return list.Containers.Select(c => string.Join(" | ", new[] { c }.Concat(c.Descendants()).OfType<TextBlock>().Select(t => t.Text))).ToArray();
        }

        private ApplicationBarMenuItem AppBarItem(string text)
        {
            var bar = Phone.Page.ApplicationBar;
            // Buttons and menu items are searched together by label; Single throws if no entry, or
            // more than one, has that text.
            return bar.Buttons.Cast<ApplicationBarMenuItem>().Concat(bar.MenuItems.Cast<ApplicationBarMenuItem>()).Single(b => b.Text == text);
        }

        [Fact]
        public void First_start_plays_the_splash_over_paused_music_and_fills_the_main_page_even_after_a_garbage_collection()
        {
            // Music is set playing before the start so the splash can be seen pausing it and later
            // resuming it.
            MediaPlayer.State = MediaState.Playing;
            Start();
            Assert.Equal(MediaElementState.Playing, Find<MediaElement>("splashMediaElement").CurrentState);
            Assert.Equal(MediaState.Paused, MediaPlayer.State);
            Assert.Equal("IsSplashVisible", State("SplashStates"));
            // The closure waiting for the feed must outlive a collection.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // By 11 seconds the splash is hidden, but the music plays again and the video source
            // is cleared only by 16 seconds.
            Phone.Wait(11);
            Assert.Equal("NotIsSplashVisible", State("SplashStates"));
            Assert.Equal(Visibility.Collapsed, Find<MediaElement>("splashMediaElement").Visibility);
            Phone.Wait(5);
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            Assert.Null(Find<MediaElement>("splashMediaElement").Source);

            // The lists come from the served feed: two top stories, seven sections in each column,
            // one top photo, two videos and two radio items.
            Assert.Equal(new[] { "Leaders agree on a plan for cleaner rivers", "Vaccination drive reaches remote islands" }, Texts(Find<ListBox>("topStoriesList")));
            Assert.Equal(7, Find<ListBox>("firstColumnSections").Containers.Count);
            Assert.Equal(7, Find<ListBox>("secondColumnSections").Containers.Count);
            Assert.Equal(new[] { "Harvest season in the highlands" }, Texts(Find<ListBox>("topPhotoList")));
            Assert.Equal(new[] { "World briefing: ocean health", "World briefing: city gardens" }, Texts(Find<ListBox>("videosList")));
            Assert.Equal(2, Find<ListBox>("radioList").Containers.Count);
        }

        [Fact]
        public void A_second_start_shows_the_cached_news_at_once_hides_the_splash_after_three_seconds_and_takes_a_new_top_photo()
        {
            Start();
            Phone.Wait(17);
            // The second Start reuses the same storage, so the cached news shows at once and no
            // splash video is loaded.
            Start();
            Assert.Null(Find<MediaElement>("splashMediaElement").Source);
            Assert.Equal(2, Find<ListBox>("topStoriesList").Containers.Count);
            // Three seconds are enough to hide the splash on a cached start.
            Phone.Wait(3);
            Assert.Equal("NotIsSplashVisible", State("SplashStates"));

            // Fresh news whose first photo is new replaces the cached top photo.
            var data = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ralbezo-new-photo-" + Guid.NewGuid())).FullName;
            // The served data is copied into a new directory, so only this test's copy of the news
            // file is changed.
            foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "data")))
                File.Copy(file, Path.Combine(data, Path.GetFileName(file)));
            var news = Path.Combine(data, "ralbezo-news.json");
            // Renaming the first photo's title in the copy makes the top photo look new to the
            // app.
            File.WriteAllText(news, File.ReadAllText(news).Replace("Harvest season in the highlands", "Night falls on the harbour"));
            using (var web = new WebReplacement(data))
            {
                // One second after this third start, the fresh news must have replaced the cached
                // top photo.
                Start(web: web);
                Phone.Wait(1);
                Assert.Equal(new[] { "Night falls on the harbour" }, Texts(Find<ListBox>("topPhotoList")));
            }
        }

        [Fact]
        public void Without_the_feed_a_first_start_closes_and_a_later_one_shows_the_archive()
        {
            // A WebReplacement disposed before use answers no request, so every feed request
            // fails.
            var unreachable = new WebReplacement();
            unreachable.Dispose();
            Start(web: unreachable);
            Phone.Wait(1);
            Assert.Contains(Phone.Printed, l => l.StartsWith("message box [We're sorry] We couldn't get news to display in the app."));
            // With nothing cached, the first start shows the message and closes the app.
            Assert.False(Phone.IsRunning);

            Start();
            Phone.Wait(17);
            // Once a good run has filled the cache, the same failing web leaves the app running on
            // the archive with its two stories.
            Start(web: unreachable);
            Phone.Wait(1);
            Assert.True(Phone.IsRunning);
            Assert.Contains(Phone.Printed, l => l.StartsWith("message box [We're sorry] We couldn't get the latest news"));
            Assert.Equal(2, Find<ListBox>("topStoriesList").Containers.Count);
        }

        [Fact]
        public void A_section_lists_its_articles_once_downloaded_and_one_that_cannot_be_had_goes_back()
        {
            StartOnMainPage();
            Phone.Tap("firstColumnSections", 0);
            Assert.Equal("/Pages/ArticleList/ArticleListPage.xaml", Phone.Page.Path);
            Assert.Equal("Health, Poverty, Food Security", Find<TextBlock>("pageTitle").Text);
            Assert.Equal(new[] { "Clinics open in three provinces", "Nutrition programme expands" }, Texts(Find<ListBox>("articleList")));
            Assert.Equal("NotIsLoading", State("LoadingStates"));
            Phone.Back();
            Phone.Tap("firstColumnSections", 0);
            Assert.Equal(2, Find<ListBox>("articleList").Containers.Count);
            // Single shows that the second visit reused the downloaded list instead of fetching
            // the health feed again.
            Assert.Single(Phone.Web.Requests, url => url.Contains("rss_health.asp"));

            // After leaving a section, a failed one still tells the user and goes back.
            Phone.Back();
            Phone.Tap("firstColumnSections", 1);
            Assert.Contains(MessageBox.Shown, m => m.StartsWith("We're sorry: We couldn't get the list of articles"));
            // The failing section sends the user back to the main page, whose path in this app is
            // /MainPage.xaml.
            Assert.Equal("/MainPage.xaml", Phone.Page.Path);
        }

        /// <summary>Waits out the sound the phone played last, by the length it printed (tenths of a second).</summary>
        private void WaitForTheSound()
        {
            // Substring(14) skips the "sound played (" prefix, and the number runs up to the next
            // space, read with invariant culture. A line starting "sound played (2.5 " gives
            // Wait(2.6), a tenth beyond the printed length.
            var line = Phone.Printed.Last(l => l.StartsWith("sound played ("));
            Phone.Wait(double.Parse(line.Substring(14).Split(' ')[0], System.Globalization.CultureInfo.InvariantCulture) + 0.1);
        }

        [Fact]
        public void An_article_is_read_aloud_paragraph_by_paragraph_pauses_and_stops_when_left()
        {
            // A start from the cache, which skips the splash and its pump of XNA's dispatcher.
            StartOnMainPage();
            Start();
            Phone.Tap("topStoriesList", 0);
            Assert.Equal("/Pages/Article/ArticlePage.xaml", Phone.Page.Path);
            var paragraphs = Find<ListBox>("listBoxParagraphs");
            Assert.Equal(3, paragraphs.Containers.Count);
            var play = AppBarItem("play");
            var pause = AppBarItem("pause");

            // The first app bar button is play and the second pause; play starts at paragraph 0
            // and swaps which of the two is enabled.
            Phone.AppBar(0);
            Assert.Equal(0, paragraphs.SelectedIndex);
            Assert.False(play.IsEnabled);
            Assert.True(pause.IsEnabled);
            WaitForTheSound();
            // When a paragraph's sound ends, the selection moves on to the next paragraph.
            Assert.Equal(1, paragraphs.SelectedIndex);
            Phone.AppBar(1);
            Assert.True(play.IsEnabled);
            Assert.False(pause.IsEnabled);
            Phone.Wait(5);
            Assert.Equal(1, paragraphs.SelectedIndex);

            Phone.AppBar(0);
            Assert.Equal(1, paragraphs.SelectedIndex);
            WaitForTheSound();
            Assert.Equal(2, paragraphs.SelectedIndex);
            WaitForTheSound();
            Assert.True(play.IsEnabled, "the end of the article stops the reading");
            // Four sounds in all: paragraph 1 sounds twice, once before the pause and again after
            // play, plus paragraphs 0 and 2.
            Assert.Equal(4, Phone.Printed.Count(l => l.StartsWith("sound played")));

            // Another page stops the reading; play then reads on from the same paragraph.
            Phone.AppBar(0);
            WaitForTheSound();
            // The fourth app bar entry opens the web browser page, which stops the reading.
            Phone.AppBar(3);
            Assert.Equal("/Pages/WebBrowser/WebBrowserPage.xaml", Phone.Page.Path);
            Phone.Wait(10);
            Phone.Back();
            // After ten seconds in the browser the count is six, so no sound played while the
            // article page was left.
            Assert.Equal(6, Phone.Printed.Count(l => l.StartsWith("sound played")));
            Phone.AppBar(0);
            // Play resumes on paragraph 1, the one selected when the reading was stopped.
            Assert.Equal(1, paragraphs.SelectedIndex);

            // Back stops it too.
            Phone.Back();
            Phone.Wait(10);
            Assert.Equal(7, Phone.Printed.Count(l => l.StartsWith("sound played")));
            // The newest sound line is the stop, and no further sound played in the ten seconds
            // after Back.
            Assert.Equal("sound stopped", Phone.Printed.Last(l => l.StartsWith("sound")));
        }

        [Fact]
        public void Feedback_and_sharing_open_the_mail_composer_or_the_share_page_and_a_posted_share_goes_back()
        {
            StartOnMainPage();
            Phone.Tap("feedbackButton");
            Assert.Equal("feedback@newsapp.example", EmailComposeTask.Opened.Last().To);
            Assert.Equal("RalbeZo V1.0 feedback", EmailComposeTask.Opened.Last().Subject);

            Phone.Tap("topStoriesList", 1);
            // Opens the second top story and sends it by e-mail; the subject is its title and the
            // body holds its link and text.
            AppBarItem("e-mail").PerformClick();
            var mail = EmailComposeTask.Opened.Last();
            Assert.Equal("Vaccination drive reaches remote islands", mail.Subject);
            Assert.Contains("http://www.un.org/apps/news/story.asp?NewsID=102", mail.Body);
            Assert.Contains("More than ten thousand children were vaccinated.", mail.Body);

            // An index equal to the number of buttons is the first entry after them, which here
            // opens the share page in the browser.
            Phone.AppBar(Phone.Page.ApplicationBar.Buttons.Count);
            Assert.Equal("/Pages/WebBrowser/WebBrowserPage.xaml", Phone.Page.Path);
            Assert.StartsWith("http://m.twitter.com/share?url=http%3a%2f%2fwww.un.org", Find<WebBrowser>("webBrowser").Source.OriginalString, StringComparison.OrdinalIgnoreCase);
            // Reaching the share completion address shows the success message and returns to the
            // article.
            Phone.Browse("webBrowser", "http://m.twitter.com/share/complete");
            Assert.Contains("Hooray!: Tweet successfully posted.", MessageBox.Shown);
            Assert.Equal("/Pages/Article/ArticlePage.xaml", Phone.Page.Path);

            Phone.Back();
            Phone.Tap("radioList", 0);
            Phone.Wait(1);
            // The radio item's share carries its escaped audio address in the u parameter.
            AppBarItem("share on facebook").PerformClick();
            Phone.Wait(1);
            Assert.StartsWith("http://m.facebook.com/sharer.php?u=http%3a%2f%2fwww.un.org%2fradio%2fnews1.mp3", Find<WebBrowser>("webBrowser").Source.OriginalString, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Each row pairs an address the browser is sent to with the one message it must produce;
        /// both rows end back on the main page.
        /// </summary>
        [Theory]
        [InlineData("http://m.facebook.com/profile.php?posted_id=7", "Hooray!: Facebook link successfully posted.")]
        [InlineData("res://ieframe.dll/http_default.htm#http://m.twitter.com/share", "Try again!: Wrong twitter user name or password.")]
        public void The_web_browser_notices_each_share_outcome(string followed, string message)
        {
            StartOnMainPage();
            Phone.Tap("websiteButton");
            Assert.Equal("http://www.un.org/apps/news/", Find<WebBrowser>("webBrowser").Source.OriginalString);
            Assert.Equal("NotIsLoadingPage", State("LoadingPageStates"));
            // An ordinary page within the site produces no message.
            Phone.Browse("webBrowser", "http://www.un.org/apps/news/other");
            Assert.Empty(MessageBox.Shown);
            Phone.Browse("webBrowser", followed);
            Assert.Equal(new[] { message }, MessageBox.Shown);
            Assert.Equal("/MainPage.xaml", Phone.Page.Path);
        }

        [Fact]
        public void Photos_page_wraps_toggles_its_details_and_saves_to_the_pictures_hub()
        {
            StartOnMainPage();
            Phone.Tap("topPhotoList", 0);
            Phone.Wait(1);
            var pivot = Find<Pivot>("photosPivot");
            Assert.Equal(3, pivot.Containers.Count);
            Assert.Equal("NotIsLoadingPicture", State("PictureLoadingStates"));
            // From photo 0, the first app bar button wraps back to photo 2, and the second wraps
            // forward again to photo 0.
            Phone.AppBar(0);
            Assert.Equal(2, pivot.SelectedIndex);
            Assert.Equal("Clean water reaches the valley", Find<TextBlock>("currentTitle").Text);
            Phone.AppBar(1);
            Assert.Equal(0, pivot.SelectedIndex);
            pivot.SelectedIndex = 1;
            Assert.Equal("A new school opens its doors", Find<TextBlock>("currentTitle").Text);

            // The first tap shows the details. The second hides them and, a second later, the app
            // bar. The third brings the bar back.
            Phone.Tap("LayoutRoot");
            Assert.Equal("IsDetailsVisible", State("DetailsStates"));
            Assert.Equal(Visibility.Visible, Find<StackPanel>("detailsPane").Visibility);
            Phone.Tap("LayoutRoot");
            Assert.Equal(Visibility.Collapsed, Find<StackPanel>("detailsPane").Visibility);
            Phone.Wait(1);
            Assert.Null(Phone.Page.ApplicationBar);
            Phone.Tap("LayoutRoot");
            Phone.Wait(1);
            Assert.NotNull(Phone.Page.ApplicationBar);

            Phone.AppBar(2);
            // The third app bar button saves the photo on screen, index 1, under its title.
            Assert.Equal("A new school opens its doors", MediaLibrary.SavedPictures.Last().Key);
            Assert.Contains("Hooray!: This picture was saved to your Windows Phone 7 pictures hub.", MessageBox.Shown);
        }

        [Fact]
        public void Video_and_radio_play_and_go_on_the_media_hub()
        {
            StartOnMainPage();
            Phone.Tap("videosList", 1);
            var player = Find<SMFPlayer>("smfPlayer");
            Assert.Equal(MediaPluginState.Playing, player.PlayState);
            Assert.Equal("rtsp://v1.cache.youtube.example/rZoVid00002/video.3gp", player.Playlist.Single().MediaSource.OriginalString);
            Assert.Equal("NotIsMediaLoading", State("MediaLoadingStates"));
            // A video hides the poster, while the radio item below shows it.
            Assert.Equal(Visibility.Collapsed, Find<Image>("poster").Visibility);
            Assert.Equal("World briefing: city gardens", MediaHistory.Instance.NowPlaying.PlayerContext["historyTitle"]);

            Phone.Back();
            Phone.Tap("radioList", 1);
            player = Find<SMFPlayer>("smfPlayer");
            Phone.Wait(1);
            Assert.Equal("http://www.un.org/radio/news2.mp3", player.Playlist.Single().MediaSource.OriginalString);
            Assert.Equal(MediaPluginState.Playing, player.PlayState);
            Assert.Equal("IsPosterVisible", State("PosterStates"));
            Assert.Equal(Visibility.Visible, Find<Image>("poster").Visibility);
            Assert.EndsWith("UNNewsRadio1.jpg", ((System.Windows.Media.Imaging.BitmapImage)Find<Image>("poster").Source).UriSource.OriginalString);
            // After 60 seconds the poster moves from the first image to the second, and a tap on
            // it moves it to the third.
            Phone.Wait(60);
            Assert.EndsWith("UNNewsRadio2.jpg", ((System.Windows.Media.Imaging.BitmapImage)Find<Image>("poster").Source).UriSource.OriginalString);
            Phone.Tap("poster");
            Assert.EndsWith("UNNewsRadio3.jpg", ((System.Windows.Media.Imaging.BitmapImage)Find<Image>("poster").Source).UriSource.OriginalString);
            Assert.Equal("IsRadio", MediaHistory.Instance.NowPlaying.PlayerContext["historyTag"]);
            // Both plays, the video and the radio item, are on the hub's recent list.
            Assert.Equal(2, MediaHistory.Instance.RecentPlays.Count);
        }

        [Fact]
        public void Started_from_the_now_playing_tile_the_item_plays_at_its_saved_position_and_back_closes()
        {
            StartOnMainPage();
            Phone.Tap("radioList", 0);
            Phone.Wait(40);
            Phone.Back();
            // QueryOf turns the now-playing entry into the launch query that a tile start passes
            // to the app.
            var tile = MediaHistory.QueryOf(MediaHistory.Instance.NowPlaying);

            Start(tile);
            Phone.Wait(1);
            Assert.Equal("/Pages/Video/VideoPage.xaml", Phone.Page.Path);
            Assert.Equal("Radio news, morning edition", Find<SMFPlayer>("smfPlayer").Playlist.Single().Title);
            // Forty seconds of radio before Back come back as a seek to 39.7 seconds.
            Assert.Contains("player seek 00:00:39.7000000", Phone.Printed);
            // Starting from the tile clears NowPlaying, and Back from this first page closes the
            // app.
            Assert.Null(MediaHistory.Instance.NowPlaying);
            Phone.Back();
            Assert.False(Phone.IsRunning);
        }

        [Fact]
        public void A_history_tile_for_a_video_that_cannot_be_found_says_so()
        {
            // A history query with the IsVideo tag and isNowPlaying False, for a watch address
            // with no stream, must end in the failure message.
            Start("historyTitle=Gone&historySource=http%3A%2F%2Fwww.youtube.com%2Fwatch%3Fv%3DnotThere0001&historyTag=IsVideo&isNowPlaying=False");
            Phone.Wait(1);
            Assert.Contains("We're sorry: We couldn't play this video. Please try again later.", MessageBox.Shown);
        }

        [Fact]
        public void After_the_phone_ends_the_app_the_section_photo_and_playing_position_come_back()
        {
            StartOnMainPage();
            // Index 3 of the second column is the Africa section, whose title and single article
            // must survive a tombstone.
            Phone.Tap("secondColumnSections", 3);
            Phone.Tombstone();
            Phone.Activate();
            Assert.Equal("Africa", Find<TextBlock>("pageTitle").Text);
            Assert.Equal(new[] { "Solar power for rural markets" }, Texts(Find<ListBox>("articleList")));

            Phone.Back();
            Assert.Equal("/MainPage.xaml", Phone.Page.Path);
            Phone.Tap("topPhotoList", 0);
            Phone.Wait(1);
            // The second app bar button moves the photos pivot from 0 to 1, the index that must
            // come back after activation.
            Phone.AppBar(1);
            Phone.Tombstone();
            Phone.Activate();
            Assert.Equal(1, Find<Pivot>("photosPivot").SelectedIndex);

            Phone.Back();
            Phone.Tap("videosList", 0);
            // Twenty seconds of the first video must come back as a seek to 20 seconds with
            // playback running.
            Phone.Wait(20);
            Phone.Tombstone();
            Phone.Activate();
            Assert.Equal(MediaPluginState.Playing, Find<SMFPlayer>("smfPlayer").PlayState);
            Assert.Contains(Phone.Printed, l => l.StartsWith("player seek 00:00:20"));
        }
    }
}
