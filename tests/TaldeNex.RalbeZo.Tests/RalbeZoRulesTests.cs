/*
 * Runs the app's feed transformer and article view model in tests, after a one-time static setup
 * that resets the deployment, creates a phone application service, points isolated settings at a
 * new temp folder and calls Initializer.Init. The first test deserializes a JSON fixture and
 * checks how items are sorted into photo, video, radio, latest and article lists. The second sets
 * an article's title and HTML and checks the cleaned text.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Phone.Shell;
using TaldeNex.Neurons.Framework;
using TaldeNex.RalbeZo.AppCore;
using TaldeNex.RalbeZo.Framework;
using TaldeNex.RalbeZo.ItemViewMoels;
using TaldeNex.RalbeZo.Services;
using Xunit;

namespace TaldeNex.RalbeZo.Tests
{
    /// <summary>The rules the RalbeZo jobs rest on, on the app's classes set up as Initializer sets them up.</summary>
    public class RalbeZoRulesTests
    {
        /// <summary>
        /// Runs once, before any test of this class reaches the app's classes.
        /// </summary>
        static RalbeZoRulesTests()
        {
            Deployment.Reset();
            new PhoneApplicationService();
            // A new GUID per run gives each run an empty settings folder not shared with earlier
            // runs.
            System.IO.IsolatedStorage.IsolatedStorageSettings.Folder = Path.Combine(Path.GetTempPath(), "ralbezo-rules-" + Guid.NewGuid());
            Initializer.Init();
        }

        private static string Data(string file)
        {
            // Fixtures are read from the test output directory, so the data files must be copied
            // there.
            return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", file));
        }

        [Fact]
        public void The_feed_splits_into_photos_videos_radio_latest_and_articles_dropping_videos_without_a_small_thumbnail()
        {
            var model = IoC.Get<IRssItemsToViewModelsTransformer>().Transform(DataService.DeserializeStreamToBusinessObject(Data("ralbezo-news.json")));
            Assert.Equal(3, model.Photos.Count);
            Assert.Equal(new Uri("http://www.un.org/av/photo/p2.jpg"), model.Photos[1].ImageUri);
            Assert.Equal(new[] { "World briefing: ocean health", "World briefing: city gardens" }, model.Videos.Select(v => v.Title));
            Assert.Equal(new Uri("http://i.ytimg.com/vi/rZoVid00001/default.jpg"), model.Videos[0].ImageUri);
            Assert.Equal(new Uri("http://www.un.org/radio/news2.mp3"), model.Radio[1].Mp3Uri);
            Assert.Equal(2, model.Latest.Count);
            Assert.Equal("Report finds more children in school", model.Articles.Single().Title);
            Assert.Null(model.Articles.Single().ImageUrl);
        }

        [Fact]
        public void An_article_text_is_cleaned_of_markup_and_split_into_paragraphs()
        {
            var article = new ArticleItemViewModel
            {
                Title = "Aid&#39s caf&#233; arrival: \u0093a start\u0094 &amp; more",
                HtmlContent = "<p>First <b>bold</b> line.</p><p> </p><p>Second &amp; last.</p>"
            };
            Assert.Equal("Aid's caf\u00e9 arrival: \"a start\" & more", article.Title);
            // The paragraph holding only a space is dropped, and the tags inside a paragraph are
            // stripped.
            Assert.Equal(new[] { "First bold line.", "Second & last." }, article.Paragraphs);
        }
    }
}
