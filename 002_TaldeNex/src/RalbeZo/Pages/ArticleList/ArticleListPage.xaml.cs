/*
 * Code-behind for the article list. Tapping an item runs that item's NavigateToArticle command and
 * then clears the selection.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using TaldeNex.RalbeZo.Framework;
using TaldeNex.RalbeZo.ItemViewMoels;
using TaldeNex.Neurons.Framework.Helpers;


namespace TaldeNex.RalbeZo.Pages.ArticleList
{
	public partial class ArticleListPage : BasePage
	{
		public ArticleListPage()
		{
			InitializeComponent();
		}

		private void ArticleList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
            if (e.AddedItems.Count > 0)
            {
                ObjectHelper.As<ArticleItemViewModel>(e.AddedItems[0]).NavigateToArticle.Execute(null);
			    // Clearing the selection lets the same item be tapped again. The SelectionChanged
			    // this raises has no added items, so the Count check ignores it.
			    ObjectHelper.As<ListBox>(sender).SelectedItem = null;
            }
		}
	}
}
