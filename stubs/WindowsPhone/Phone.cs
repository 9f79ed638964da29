// Stand-in for the phone: Microsoft.Phone's frame, pages, panorama, pivot, web browser, shell,
// launchers and network information, as the apps use them. Each launcher prints one line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;
using WindowsPhone.StandIn;

namespace Microsoft.Phone
{
    /// <summary>The phone's own resources: the dark theme, fonts and text styles.</summary>
    public static class Theme
    {
        public static Dictionary<object, object> Resources()
        {
            return new Dictionary<object, object>
            {
                { "PhoneLightThemeVisibility", Visibility.Collapsed },
                { "PhoneFontFamilyNormal", new FontFamily("Segoe WP") },
                { "PhoneFontFamilySemiBold", new FontFamily("Segoe WP Semibold") },
                { "PhoneFontSizeNormal", 20.0 },
                { "PhoneForegroundBrush", new SolidColorBrush("#FFFFFFFF") },
                { "PhoneTextNormalStyle", new Style() },
                { "PhoneTextTitle1Style", new Style() },
            };
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public enum SupportedPageOrientation { Portrait, Landscape, PortraitOrLandscape }
    public enum PageOrientation { None, Portrait, Landscape, PortraitUp, PortraitDown, LandscapeLeft, LandscapeRight }

    public class PhoneApplicationPage : ContentControl
    {
        public PhoneApplicationPage()
        {
            // A plain dictionary usable at any time, while the platform's page State can only be
            // used between OnNavigatedTo and OnNavigatedFrom and must hold serializable values.
            State = new Dictionary<string, object>();
            NavigationContext = new NavigationContext(new Dictionary<string, string>());
        }

        public NavigationContext NavigationContext { get; internal set; }
        public IDictionary<string, object> State { get; internal set; }
        public IApplicationBar ApplicationBar { get; set; }
        public SupportedPageOrientation SupportedOrientations { get; set; }
        public PageOrientation Orientation { get; set; }
        /// <summary>The path it was navigated to.</summary>
        public string Path { get; internal set; }
        /// <summary>The address it was navigated to, with its query string.</summary>
        internal Uri Source;

        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected virtual void OnNavigatedFrom(NavigationEventArgs e) { }
        protected virtual void OnNavigatingFrom(NavigatingCancelEventArgs e) { }

        protected virtual void OnBackKeyPress(CancelEventArgs e) { }

        internal void NavigatedTo(NavigationEventArgs e) { OnNavigatedTo(e); }
        internal void NavigatedFrom(NavigationEventArgs e) { OnNavigatedFrom(e); }
        internal void NavigatingFrom(NavigatingCancelEventArgs e) { OnNavigatingFrom(e); }
        internal void BackKey(CancelEventArgs e) { OnBackKeyPress(e); }
    }

    /// <summary>
    /// Navigates by XAML path: finds the page's XAML in the app assembly, creates its x:Class,
    /// gives it the query string, calls the page overrides, raises the events, then Loaded.
    /// Keeps a back stack of page instances, or after a tombstone of their addresses and State.
    /// </summary>
    public class PhoneApplicationFrame : ContentControl
    {
        /// <summary>A page on the back stack: its instance, or after a tombstone its address and State.</summary>
        private class Entry
        {
            public PhoneApplicationPage Page;
            public Uri Source;
            public IDictionary<string, object> State;
        }

        private readonly Stack<Entry> _backStack = new Stack<Entry>();

        public event NavigatedEventHandler Navigated;
        public event NavigatingCancelEventHandler Navigating;
        public event NavigationFailedEventHandler NavigationFailed;

        public bool CanGoBack { get { return _backStack.Count > 0; } }

        /// <summary>The navigation happens on the UI thread after the caller's work, as on the phone.</summary>
        public bool Navigate(Uri source)
        {
            Dispatcher.BeginInvoke(() => NavigateNow(source));
            return true;
        }

        private void NavigateNow(Uri source, IDictionary<string, object> state = null)
        {
            PhoneApplicationPage page;
            try
            {
                page = CreatePage(source, state);
            }
            catch (Exception ex)
            {
                if (ex is TargetInvocationException && ex.InnerException != null && !(ex.InnerException is FileNotFoundException)) throw ex.InnerException;
                var failed = new NavigationFailedEventArgs(source, ex);
                PhoneLog.Print("navigation failed " + source.OriginalString);
                if (NavigationFailed != null) NavigationFailed(this, failed);
                if (!failed.Handled) throw new InvalidOperationException("Navigation to " + source.OriginalString + " failed.", ex);
                return;
            }
            var current = Content as PhoneApplicationPage;
            if (!LeaveCurrent(source)) return;
            if (current != null) _backStack.Push(new Entry { Page = current, Source = current.Source });
            Enter(page, source);
        }

        /// <summary>The page at the address, with its query string and, when kept, its State.</summary>
        private static PhoneApplicationPage CreatePage(Uri source, IDictionary<string, object> state)
        {
            var text = source.OriginalString;
            var path = text.Split('?')[0];
            var query = text.Contains("?") ? text.Substring(text.IndexOf('?') + 1) : "";
            var assembly = Application.Current.GetType().Assembly;
            var xaml = XamlReader.ReadEmbedded(assembly, path.TrimStart('/'));
            var className = System.Xml.Linq.XDocument.Parse(xaml).Root.Attribute(XamlReader.X + "Class").Value;
            var page = (PhoneApplicationPage)Activator.CreateInstance(assembly.GetType(className, true));
            page.Path = path;
            page.Source = source;
            page.NavigationContext = new NavigationContext(ParseQuery(query));
            if (state != null) page.State = state;
            return page;
        }

        /// <summary>The back stack, oldest first, then the page shown: each address with its page's State.</summary>
        public List<KeyValuePair<Uri, IDictionary<string, object>>> Journal()
        {
            var pages = _backStack.Reverse().Select(e => new KeyValuePair<Uri, IDictionary<string, object>>(e.Source, e.Page != null ? e.Page.State : e.State)).ToList();
            var current = Content as PhoneApplicationPage;
            if (current != null) pages.Add(new KeyValuePair<Uri, IDictionary<string, object>>(current.Source, current.State));
            return pages;
        }

        /// <summary>
        /// After a tombstone: the kept addresses go on the back stack, and the top one is
        /// navigated to with its State; a page gone back to is created again with its own.
        /// </summary>
        public void Restore(List<KeyValuePair<Uri, IDictionary<string, object>>> journal)
        {
            foreach (var entry in journal.Take(journal.Count - 1)) _backStack.Push(new Entry { Source = entry.Key, State = entry.Value });
            var top = journal.Last();
            Dispatcher.BeginInvoke(() => NavigateNow(top.Key, top.Value));
        }

        private bool LeaveCurrent(Uri target)
        {
            var navigating = new NavigatingCancelEventArgs(target);
            if (Navigating != null) Navigating(this, navigating);
            var current = Content as PhoneApplicationPage;
            if (current != null) current.NavigatingFrom(navigating);
            if (navigating.Cancel) return false;
            if (current != null) current.NavigatedFrom(new NavigationEventArgs(null, target));
            return true;
        }

        private void Enter(PhoneApplicationPage page, Uri source)
        {
            Content = page;
            PhoneLog.Print("navigated to " + source.OriginalString);
            var args = new NavigationEventArgs(page, source);
            if (Navigated != null) Navigated(this, args);
            page.NavigatedTo(args);
            Dispatcher.BeginInvoke(() => { if (Content == page) page.RaiseLoaded(); });
        }

        private static readonly Uri External = new Uri("app://external/");

        /// <summary>The phone leaves the app (Start, a call): the page is navigated from, to an external address.</summary>
        public void LeaveApp()
        {
            LeaveCurrent(External);
        }

        /// <summary>The user comes back: the page is navigated to again.</summary>
        public void ReturnToApp()
        {
            var page = Content as PhoneApplicationPage;
            if (page == null) return;
            var args = new NavigationEventArgs(page, new Uri(page.Path, UriKind.Relative));
            if (Navigated != null) Navigated(this, args);
            page.NavigatedTo(args);
        }

        public void GoBack()
        {
            if (!CanGoBack) throw new InvalidOperationException("There is no page to go back to.");
            var previous = _backStack.Peek();
            var uri = new Uri(previous.Source.OriginalString.Split('?')[0], UriKind.Relative);
            if (!LeaveCurrent(uri)) return;
            _backStack.Pop();
            Enter(previous.Page ?? CreatePage(previous.Source, previous.State), uri);
        }

        /// <summary>
        /// The hardware Back key: the page may cancel it; otherwise the frame goes back. Returns
        /// false when there is nothing to go back to, and the phone closes the app.
        /// </summary>
        public bool PressBack()
        {
            var page = Content as PhoneApplicationPage;
            var args = new CancelEventArgs();
            if (page != null) page.BackKey(args);
            if (args.Cancel) return true;
            if (!CanGoBack) return false;
            GoBack();
            return true;
        }

        public static Dictionary<string, string> ParseQuery(string query)
        {
            var result = new Dictionary<string, string>();
            foreach (var pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                result[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : "";
            }
            return result;
        }
    }

    public class Panorama : ItemsControl
    {
        public object Title { get; set; }
        public int SelectedIndex { get; set; }
        public object DefaultItem { get; set; }
    }

    public class PanoramaItem : ContentControl
    {
        public object Header { get; set; }
    }

    public class PivotItemEventArgs : EventArgs
    {
        public PivotItemEventArgs(PivotItem item) { Item = item; }
        public PivotItem Item { get; private set; }
    }

    /// <summary>Each item shown raises LoadingPivotItem, then LoadedPivotItem through the dispatcher.</summary>
    public class Pivot : Selector
    {
        public event EventHandler<PivotItemEventArgs> LoadingPivotItem;
        public event EventHandler<PivotItemEventArgs> LoadedPivotItem;

        protected override void OnSelected(int index)
        {
            var item = index >= 0 && index < Containers.Count ? Containers[index] as PivotItem : null;
            if (item == null) return;
            if (LoadingPivotItem != null) LoadingPivotItem(this, new PivotItemEventArgs(item));
            Dispatcher.BeginInvoke(() => { if (SelectedIndex == index && LoadedPivotItem != null) LoadedPivotItem(this, new PivotItemEventArgs(item)); });
        }

        protected override FrameworkElement ContainerFor(FrameworkElement content, object item)
        {
            return new PivotItem { Content = content, DataContext = item };
        }

        public ItemContainerGenerator ItemContainerGenerator { get { return new ItemContainerGenerator(this); } }
    }

    public class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }

    public class ItemContainerGenerator
    {
        private readonly ItemsControl _owner;
        internal ItemContainerGenerator(ItemsControl owner) { _owner = owner; }

        public DependencyObject ContainerFromIndex(int index)
        {
            return index >= 0 && index < _owner.Containers.Count ? _owner.Containers[index] : null;
        }
    }

    public class NavigatingEventArgs : EventArgs
    {
        public NavigatingEventArgs(Uri uri) { Uri = uri; }
        public Uri Uri { get; private set; }
        public bool Cancel { get; set; }
    }

    /// <summary>Loads nothing; following a link raises Navigating, then Navigated with the new Source.</summary>
    public class WebBrowser : Control
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(Uri), typeof(WebBrowser), new PropertyMetadata(OnSourceChanged));

        private bool _navigating;

        public Uri Source { get { return (Uri)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }

        public event EventHandler<NavigatingEventArgs> Navigating;
        public event EventHandler<NavigationEventArgs> Navigated;

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var browser = (WebBrowser)d;
            if (!browser._navigating && e.NewValue != null) browser.Navigate((Uri)e.NewValue);
        }

        public void Navigate(Uri uri)
        {
            var navigating = new NavigatingEventArgs(uri);
            if (Navigating != null) Navigating(this, navigating);
            if (navigating.Cancel) return;
            Dispatcher.BeginInvoke(() =>
            {
                _navigating = true;
                try { SetValue(SourceProperty, uri); }
                finally { _navigating = false; }
                PhoneLog.Print(this, "web browser " + (Name ?? "") + " shows " + uri.OriginalString);
                if (Navigated != null) Navigated(this, new NavigationEventArgs(null, uri));
            });
        }
    }

    public enum TurnstileTransitionMode { BackwardIn, BackwardOut, ForwardIn, ForwardOut }

    public class TransitionElement { }

    public class TurnstileTransition : TransitionElement
    {
        public TurnstileTransitionMode Mode { get; set; }
    }

    public class NavigationInTransition
    {
        public TransitionElement Backward { get; set; }
        public TransitionElement Forward { get; set; }
    }

    public class NavigationOutTransition
    {
        public TransitionElement Backward { get; set; }
        public TransitionElement Forward { get; set; }
    }

    public static class TransitionService
    {
        public static readonly DependencyProperty NavigationInTransitionProperty =
            DependencyProperty.RegisterAttached("NavigationInTransition", typeof(NavigationInTransition), typeof(TransitionService), null);
        public static readonly DependencyProperty NavigationOutTransitionProperty =
            DependencyProperty.RegisterAttached("NavigationOutTransition", typeof(NavigationOutTransition), typeof(TransitionService), null);

        public static void SetNavigationInTransition(UIElement element, NavigationInTransition value) { element.SetValue(NavigationInTransitionProperty, value); }
        public static void SetNavigationOutTransition(UIElement element, NavigationOutTransition value) { element.SetValue(NavigationOutTransitionProperty, value); }
    }

    /// <summary>The toolkit's gesture arguments.</summary>
    public class GestureEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    /// <summary>The toolkit's gesture listener: a tap on its element raises its Tap.</summary>
    public class GestureListener
    {
        public event EventHandler<GestureEventArgs> Tap;

        internal void Attach(UIElement element)
        {
            element.Tap += (s, e) => { if (Tap != null) Tap(element, new GestureEventArgs()); };
        }
    }

    public static class GestureService
    {
        public static readonly DependencyProperty GestureListenerProperty =
            DependencyProperty.RegisterAttached("GestureListener", typeof(GestureListener), typeof(GestureService), null);

        public static GestureListener GetGestureListener(DependencyObject obj)
        {
            var listener = (GestureListener)obj.GetValue(GestureListenerProperty);
            if (listener == null)
            {
                listener = new GestureListener();
                obj.SetValue(GestureListenerProperty, listener);
                if (obj is UIElement) listener.Attach((UIElement)obj);
            }
            return listener;
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }

    public class LaunchingEventArgs : EventArgs { }
    public class ActivatedEventArgs : EventArgs
    {
        public bool IsApplicationInstancePreserved { get; set; }
    }
    public class DeactivatedEventArgs : EventArgs { }
    public class ClosingEventArgs : EventArgs { }

    /// <summary>The app's lifetime events and its State, which outlives deactivation.</summary>
    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
            // Kept in memory as given, while the platform serializes this State on a tombstone, so
            // its values there must be serializable.
            State = new Dictionary<string, object>();
        }

        public static PhoneApplicationService Current { get; private set; }
        public IDictionary<string, object> State { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        /// <summary>
        /// These raise methods have no counterpart on the platform class, where the phone raises
        /// the lifetime events itself.
        /// </summary>
        public void RaiseLaunching() { if (Launching != null) Launching(this, new LaunchingEventArgs()); }
        public void RaiseActivated(bool preserved) { if (Activated != null) Activated(this, new ActivatedEventArgs { IsApplicationInstancePreserved = preserved }); }
        public void RaiseDeactivated() { if (Deactivated != null) Deactivated(this, new DeactivatedEventArgs()); }
        public void RaiseClosing() { if (Closing != null) Closing(this, new ClosingEventArgs()); }
    }

    public interface IApplicationBar
    {
        bool IsVisible { get; set; }
        IList Buttons { get; }
        IList MenuItems { get; }
    }

    [ContentProperty("Buttons")]
    public class ApplicationBar : IApplicationBar
    {
        public ApplicationBar() { IsVisible = true; Buttons = new List<object>(); MenuItems = new List<object>(); }
        public bool IsVisible { get; set; }
        public IList Buttons { get; private set; }
        public IList MenuItems { get; private set; }
    }

    public class ApplicationBarMenuItem
    {
        public ApplicationBarMenuItem() { IsEnabled = true; }
        public string Text { get; set; }
        public bool IsEnabled { get; set; }
        public event EventHandler Click;

        /// <summary>The user taps it; a disabled one does nothing.</summary>
        public void PerformClick()
        {
            if (IsEnabled && Click != null) Click(this, EventArgs.Empty);
        }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        public Uri IconUri { get; set; }
    }

    public static class SystemTray
    {
        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.RegisterAttached("IsVisible", typeof(bool), typeof(SystemTray), null);
        public static void SetIsVisible(DependencyObject element, bool value) { element.SetValue(IsVisibleProperty, value); }
    }
}

namespace Microsoft.Phone.Tasks
{
    /// <summary>Opens the phone's browser: prints the address and keeps it.</summary>
    public class WebBrowserTask
    {
        public static readonly List<string> Opened = new List<string>();
        public string URL { get; set; }

        public void Show()
        {
            lock (Opened) Opened.Add(URL);
            PhoneLog.Print("launcher web browser " + URL);
        }
    }

    /// <summary>Opens the e-mail composer: prints what it holds and keeps it.</summary>
    public class EmailComposeTask
    {
        public static readonly List<EmailComposeTask> Opened = new List<EmailComposeTask>();
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }

        public void Show()
        {
            lock (Opened) Opened.Add(this);
            PhoneLog.Print("launcher e-mail to=" + To + " subject=" + Subject + " body=" + (Body ?? "").Replace("\r", "").Replace("\n", "\\n"));
        }
    }
}

namespace Microsoft.Phone.Net.NetworkInformation
{
    public enum NetworkInterfaceType { None, Ethernet, Wireless80211, MobileBroadbandGsm, MobileBroadbandCdma }

    public static class NetworkInterface
    {
        /// <summary>The phone's connection; the host sets it (Wi-Fi unless said).</summary>
        public static NetworkInterfaceType NetworkInterfaceType { get; set; } = NetworkInterfaceType.Wireless80211;
    }
}
