/*
 * Code-behind for the article page. It holds the first two application bar buttons as play and
 * pause. Messenger messages toggle those buttons when speech starts or pauses, and select the
 * paragraph named in a focus message. Application bar clicks run the matching commands on the
 * page's ArticlePageViewModel with a null parameter.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Shell;
using TaldeNex.RalbeZo.ItemViewMoels;
using TaldeNex.RalbeZo.Services;
using TaldeNex.Neurons.Framework.Services;
using TaldeNex.RalbeZo.Framework;
using TaldeNex.Neurons.Framework.Helpers;
using GalaSoft.MvvmLight.Messaging;


namespace TaldeNex.RalbeZo.Pages.Article
{
	public partial class ArticlePage : BasePage
	{
		public ArticlePage()
		{
			InitializeComponent();
			// The play and pause handles depend on the button order in the XAML, which must be
			// index 0 for play and 1 for pause.
			iconPlay = (ApplicationBarIconButton)ApplicationBar.Buttons[0];
			iconPause = (ApplicationBarIconButton)ApplicationBar.Buttons[1];
            IoC.Get<IMessenger>().Register<ArticleFocusOnParagraphMessage>(this, OnArticleFocusOnParagraph);
            IoC.Get<IMessenger>().Register<ArticleTextToSpeechStartedOrPause>(this, OnArticleTextToSpeechStartedOrPaused);
		}

        private void OnArticleTextToSpeechStartedOrPaused(ArticleTextToSpeechStartedOrPause obj)
        {
        	// True content disables play and enables pause, and false does the reverse.
        	iconPlay.IsEnabled = !obj.Content;
        	iconPause.IsEnabled = obj.Content;
        }

	    private ArticlePageViewModel VM
	    {
	        get {return (ArticlePageViewModel) ViewModel;}
	    }

		private void OnArticleFocusOnParagraph(ArticleFocusOnParagraphMessage obj)
		{
			// Only entries that are ListBoxItem objects in Items are searched, matched on a string
			// DataContext equal to the message text.
			var itemToFocus =
				listBoxParagraphs.Items.OfType<ListBoxItem>().
					FirstOrDefault(c =>c.DataContext is string && c.DataContext.As<string>() == obj.Content);
			if (itemToFocus != null)
			{
				// Scrolls to the last item and forces layout before selecting the match. Nothing
				// happens when no item matches.
				listBoxParagraphs.ScrollIntoView(listBoxParagraphs.Items.Last().As<ListBoxItem>());
				listBoxParagraphs.UpdateLayout();
				itemToFocus.IsSelected = true;
			}
		}

	    private void AppBarPlay(object sender, EventArgs e)
	    {
			VM.StartTextToSpeech.Execute(null);
	    }

		private void AppBarPause(object sender, EventArgs e)
	    {
			VM.PauseTextToSpeech.Execute(null);
	    }
		private void AppBarShareViaEmail(object sender, EventArgs e)
		{
			VM.ShareViaEmail.Execute(null);
		}
		private void AppBarShareOnTwitter(object sender, EventArgs e)
		{
			VM.ShareOnTwitter.Execute(null);
		}
		private void AppBarShareOnFacebook(object sender, EventArgs e)
		{
			VM.ShareOnFacebook.Execute(null);
		}
	}
}
