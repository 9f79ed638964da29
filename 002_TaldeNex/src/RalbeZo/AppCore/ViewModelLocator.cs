/*
 * Hands out one shared instance of each page view model, resolving it through IoC.Get the first
 * time its property is read and returning the cached instance afterwards. The instances sit in
 * public static fields, so every ViewModelLocator object sees and changes the same six view
 * models. A setter replaces the cached instance, and setting null makes the next read resolve a
 * fresh one.
 */
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using TaldeNex.Neurons.Framework;
using TaldeNex.RalbeZo.Pages.Main;
using TaldeNex.RalbeZo.Pages.Article;
using TaldeNex.RalbeZo.Pages.Video;
using TaldeNex.RalbeZo.Pages.Photos;
using TaldeNex.RalbeZo.Pages.ArticleList;
using TaldeNex.RalbeZo.Pages.WebBrowser;
using TaldeNex.RalbeZo.Framework;
using TaldeNex.RalbeZo.ItemViewMoels;

namespace TaldeNex.RalbeZo.AppCore
{
    public class ViewModelLocator
    {
         /// <summary>
         /// Static, so the cache is shared by all locator instances; the fields are public and can
         /// also be assigned directly, bypassing the properties.
         /// </summary>
         public static MainPageViewModel _MainPageViewModel;
         public static ArticlePageViewModel _ArticlePageViewModel;
         public static ArticleListViewModel _ArticleListViewModel;
         public static PhotosViewModel _PhotosViewModel;
         public static VideoAndRadioViewModel _VideoAndRadioViewModel;
         public static WebBrowserViewModel _WebBrowserViewModel;

        public MainPageViewModel MainPageViewModel
        {
            get
            {
                // Resolution happens only while the field is null; whether IoC.Get hands back a
                // new or a shared object is up to the container, but either way the result is kept
                // and reused.
                if (_MainPageViewModel == null )
                    _MainPageViewModel = IoC.Get<MainPageViewModel>();
                return _MainPageViewModel;
            }
            // An assigned instance is returned by every later read of this property, from any
            // locator.
            set { _MainPageViewModel = value; }
        }

        public ArticlePageViewModel ArticlePageViewModel
        {
            get
            {
                if (_ArticlePageViewModel == null )
                    _ArticlePageViewModel = IoC.Get<ArticlePageViewModel>();
                return _ArticlePageViewModel;
            }
            set { _ArticlePageViewModel = value; }
        }

        public ArticleListViewModel ArticleListViewModel
        {
            get
            {
                if (_ArticleListViewModel == null )
                    _ArticleListViewModel = IoC.Get<ArticleListViewModel>();
                return _ArticleListViewModel;
            }
            set { _ArticleListViewModel = value; }
        }

        public PhotosViewModel PhotosViewModel
        {
            get
            {
                if (_PhotosViewModel == null )
                    _PhotosViewModel = IoC.Get<PhotosViewModel>();
                return _PhotosViewModel;
            }
            set { _PhotosViewModel = value; }
        }

        public VideoAndRadioViewModel VideoAndRadioViewModel
        {
            get
            {
                if (_VideoAndRadioViewModel == null )
                    _VideoAndRadioViewModel = IoC.Get<VideoAndRadioViewModel>();
                return _VideoAndRadioViewModel;
            }
            set { _VideoAndRadioViewModel = value; }
        }

        public WebBrowserViewModel WebBrowserViewModel
        {
            get
            {
                if (_WebBrowserViewModel == null )
                    _WebBrowserViewModel = IoC.Get<WebBrowserViewModel>();
                return _WebBrowserViewModel;
            }
            set { _WebBrowserViewModel = value; }
        }


    }
}
