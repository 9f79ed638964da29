/*
 * Base page that wires a VViewModelBase to its view. When the page first loads with a ViewModel
 * but no DataContext, Tag becomes the view model's Data, the view model becomes the DataContext,
 * and the visual state is bound to CurrentStateName. Navigation and back-key events are forwarded
 * to the view model, and pressing back overlays a "Navigating..." bar. Turnstile transitions are
 * set up in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.ComponentModel;
using System.Windows.Markup;
using TaldeNex.Neurons.Framework;
using TaldeNex.Neurons.Framework.Helpers;
using TaldeNex.RalbeZo.Pages.Main;

namespace TaldeNex.RalbeZo.Framework
{
	public class BasePage : PhoneApplicationPage
	{
		// Using a DependencyProperty as the backing store for ViewModel.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty ViewModelProperty =
			DependencyProperty.Register("ViewModel", typeof(VViewModelBase),
			typeof(BasePage), new PropertyMetadata(null));

		public BasePage()
			: base()
		{
			SetupPageTransitions();
			this.Loaded += BasePage_Loaded;
		}

		/// <summary>
		/// Virtual so that pages can replace or drop the default turnstile transitions.
		/// </summary>
		protected virtual void SetupPageTransitions()
		{
			TransitionService.SetNavigationInTransition(this, new NavigationInTransition()
			{
				Backward = new TurnstileTransition { Mode = TurnstileTransitionMode.BackwardIn },
				Forward = new TurnstileTransition { Mode = TurnstileTransitionMode.ForwardIn },
			});
			TransitionService.SetNavigationOutTransition(this, new NavigationOutTransition()
			{
				Backward = new TurnstileTransition { Mode = TurnstileTransitionMode.BackwardOut },
				Forward = new TurnstileTransition { Mode = TurnstileTransitionMode.ForwardOut },
			});
		}

		protected override void OnNavigatedFrom(NavigationEventArgs e)
		{
			base.OnNavigatedFrom(e);
			if (ViewModel != null)
				ViewModel.OnNavigatedFrom(e);
		}

		protected override void OnNavigatedTo(NavigationEventArgs e)
		{
			base.OnNavigatedTo(e);
			if (ViewModel != null)
				ViewModel.OnNavigatedTo(e);
		}

		private void BasePage_Loaded(object sender, RoutedEventArgs e)
		{
			SetViewModel();
		}

		/// <summary>
		/// The null DataContext check makes this run only once, even though Loaded can fire again
		/// when the page is shown again.
		/// </summary>
		private void SetViewModel()
		{
			if (ViewModel != null && DataContext == null)
			{
				if (Tag != null)
					ViewModel.Data = Tag;
				// The main page's view model shows it is loading until its news arrives.
				if (ViewModel.GetType() == typeof(MainPageViewModel))
					ObjectHelper.As<MainPageViewModel>(ViewModel).IsLoading = true;
				SetDataContext();
				SetBinding(VSM.StateNameProperty, new System.Windows.Data.Binding("CurrentStateName"));
				ViewModel.OnAfterAttachedToViewAsDataContext();
			}
		}

		/// <summary>
		/// Virtual so that a page can attach the view model to something other than the page
		/// itself.
		/// </summary>
		protected virtual void SetDataContext()
		{
			DataContext = ViewModel;
		}

		public VViewModelBase ViewModel
		{
			get { return (VViewModelBase)GetValue(ViewModelProperty); }
			set { SetValue(ViewModelProperty, value); }
		}

		protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
		{
			// The overlay is added before the view model sees the key. It stays even if the view
			// model cancels the back navigation.
			AddNavigatingText();
			DoBaseBackKey(e);
		}

		protected void DoBaseBackKey(CancelEventArgs e)
		{
			// Like the navigation overrides, a page without a ViewModel goes back normally.
			if (ViewModel != null)
				ViewModel.OnBackkeyPress(e);
			// Base handling runs after the view model, so that a Cancel it sets on the event args
			// is seen.
			base.OnBackKeyPress(e);
		}



		/// <summary>
		/// Builds the overlay from inline XAML and adds it to the page Content as a Grid child. It
		/// sits 30 high at the top, so the page root must be a Grid.
		/// </summary>
		protected Grid AddNavigatingText()
		{
			var navigatingGrid = ((Grid)XamlReader.Load(@"        <Grid  xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""
    xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"" Height=""30"" VerticalAlignment=""Top"" Background=""#CCFFFFFF"">
        	<TextBlock HorizontalAlignment=""Left"" TextWrapping=""Wrap"" Text=""Navigating..."" Width=""129"" FontSize=""{StaticResource PhoneFontSizeNormal}"" Margin=""24,0,0,0"" FontFamily=""{StaticResource PhoneFontFamilySemiBold}""/>
        	<ProgressBar Style=""{StaticResource PerformanceProgressBar}"" RenderTransformOrigin=""0.5,0.5"" Margin=""135,0,0,0"" UseLayoutRounding=""False"" Background=""White"" IsIndeterminate=""True"" LargeChange=""0"" />
        </Grid>"))
				;
			ObjectHelper.As<Grid>(Content).Children.Add(navigatingGrid);
			return navigatingGrid;
		}


	}
}
