// Stand-in for the phone: the System.Windows types that the apps use. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;

namespace WindowsPhone.StandIn
{
    /// <summary>What the phone shows besides the page: one line for each thing a person would see.</summary>
    public static class PhoneLog
    {
        public static event Action<string> Printed;

        /// <summary>Prints only for an element on the page that the phone shows.</summary>
        public static void Print(System.Windows.FrameworkElement element, string line)
        {
            var root = element;
            while (root.Parent != null) root = root.Parent;
            var app = System.Windows.Application.Current;
            if (app == null || app.RootVisual == null || root == app.RootVisual) Print(line);
        }

        public static void Print(string line)
        {
            if (Printed != null) Printed(line);
        }
    }

    public static class AppFiles
    {
        /// <summary>True for an address of the app's own (relative) whose file the app does not hold.</summary>
        public static bool IsMissing(Uri uri)
        {
            if (uri.IsAbsoluteUri && !uri.OriginalString.StartsWith("/")) return false;
            var resource = System.Windows.Application.GetResourceStream(uri);
            if (resource == null) return true;
            resource.Stream.Dispose();
            return false;
        }
    }
}

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum MessageBoxButton { OK, OKCancel }
    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    public struct Thickness
    {
        public Thickness(double uniform) : this() { Left = Top = Right = Bottom = uniform; }
        public Thickness(double left, double top, double right, double bottom) : this() { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; set; }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled) { ExceptionObject = ex; Handled = handled; }
        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public static class MessageBox
    {
        /// <summary>Messages shown so far, as "header: text".</summary>
        public static readonly List<string> Shown = new List<string>();

        /// <summary>Prints the box; the user presses OK.</summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            // Nothing is displayed and no one is asked: the text is recorded and logged, and the
            // result is always OK, whereas the phone shows a dialog and returns the button the
            // user pressed, including Cancel for OKCancel.
            lock (Shown) Shown.Add(caption + ": " + messageBoxText);
            WindowsPhone.StandIn.PhoneLog.Print("message box [" + caption + "] " + messageBoxText);
            return MessageBoxResult.OK;
        }
    }

    public class Deployment
    {
        private static Deployment _current = new Deployment();
        public static Deployment Current { get { return _current; } }
        public Dispatcher Dispatcher { get; private set; }
        /// <summary>XNA's FrameworkDispatcher.Update has run in this app.</summary>
        internal bool XnaUpdated;

        private Deployment() { Dispatcher = new Dispatcher(); }

        /// <summary>A new phone: a fresh UI thread (the calling one) and clock.</summary>
        public static void Reset() { _current = new Deployment(); }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
        public bool Contains(object key) { return ContainsKey(key); }
    }

    /// <summary>
    /// This Style is empty: the platform's Style carries a TargetType and Setters that it applies
    /// to elements, while this one holds nothing and changes nothing.
    /// </summary>
    public class Style { }

    /// <summary>Keeps its XAML; LoadContent builds a new copy each time.</summary>
    public class DataTemplate
    {
        internal System.Xml.Linq.XElement Xaml;
        internal object Owner;

        public DependencyObject LoadContent()
        {
            return Xaml == null ? null : (DependencyObject)XamlReader.LoadTemplate(Xaml, Owner);
        }
    }

    [ContentProperty("Storyboard")]
    public class VisualState
    {
        public string Name { get; set; }
        public Media.Animation.Storyboard Storyboard { get; set; }
    }

    [ContentProperty("States")]
    public class VisualStateGroup
    {
        public VisualStateGroup() { States = new List<VisualState>(); }
        public string Name { get; set; }
        public List<VisualState> States { get; private set; }
        public VisualState CurrentState { get; internal set; }
    }

    public static class VisualStateManager
    {
        public static readonly DependencyProperty VisualStateGroupsProperty =
            DependencyProperty.RegisterAttached("VisualStateGroups", typeof(IList), typeof(VisualStateManager), null);

        public static IList GetVisualStateGroups(FrameworkElement obj)
        {
            var groups = (IList)obj.GetValue(VisualStateGroupsProperty);
            if (groups == null) { groups = new List<VisualStateGroup>(); obj.SetValue(VisualStateGroupsProperty, groups); }
            return groups;
        }

        /// <summary>
        /// Finds the state in the groups of the control or of its template root (the first child
        /// that holds groups), records it as its group's current state and applies its storyboard
        /// to the elements it names.
        /// </summary>
        public static bool GoToState(Control control, string stateName, bool useTransitions)
        {
            // The useTransitions argument is ignored and the storyboard begins at once, whereas
            // the platform plays VisualTransitions between states when transitions are asked for.
            // This stub also searches the control itself and every descendant, while the platform
            // looks in the groups of the control's template root.
            foreach (var element in new FrameworkElement[] { control }.Concat(control.Descendants()))
            {
                var groups = element.GetValue(VisualStateGroupsProperty) as IList;
                if (groups == null) continue;
                foreach (VisualStateGroup group in groups)
                {
                    var state = group.States.FirstOrDefault(s => s.Name == stateName);
                    if (state == null) continue;
                    group.CurrentState = state;
                    if (state.Storyboard != null) state.Storyboard.Begin(element);
                    return true;
                }
            }
            return false;
        }
    }

    public class UIElement : DependencyObject
    {
        public static readonly DependencyProperty VisibilityProperty =
            DependencyProperty.Register("Visibility", typeof(Visibility), typeof(UIElement), new PropertyMetadata(Visibility.Visible));

        public Visibility Visibility { get { return (Visibility)GetValue(VisibilityProperty); } set { SetValue(VisibilityProperty, value); } }

        public event EventHandler<System.Windows.Input.GestureEventArgs> Tap;

        /// <summary>A finger tap: Tap bubbles up from this element through its parents; a button also clicks.</summary>
        public virtual void RaiseTap()
        {
            var args = new System.Windows.Input.GestureEventArgs { OriginalSource = this };
            for (UIElement element = this; element != null && !args.Handled; element = element is FrameworkElement ? ((FrameworkElement)element).Parent : null)
                if (element.Tap != null) element.Tap(element, args);
        }

        /// <summary>
        /// The body is empty, so no measure or arrange pass runs. On the platform this call updates
        /// the element's layout before it returns.
        /// </summary>
        public void UpdateLayout() { }
    }

    public class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty DataContextProperty =
            DependencyProperty.Register("DataContext", typeof(object), typeof(FrameworkElement), null);
        public static readonly DependencyProperty TagProperty =
            DependencyProperty.Register("Tag", typeof(object), typeof(FrameworkElement), null);
        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register("Width", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register("Height", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));

        private ResourceDictionary _resources;
        /// <summary>The names that the XAML loaded with this element declared.</summary>
        public Dictionary<string, object> NameScope { get; internal set; }

        public string Name { get; set; }
        public FrameworkElement Parent { get; internal set; }
        public object DataContext { get { return GetValue(DataContextProperty); } set { SetValue(DataContextProperty, value); } }
        public object Tag { get { return GetValue(TagProperty); } set { SetValue(TagProperty, value); } }
        public double Width { get { return (double)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        public double Height { get { return (double)GetValue(HeightProperty); } set { SetValue(HeightProperty, value); } }
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public Style Style { get; set; }
        public ResourceDictionary Resources { get { return _resources ?? (_resources = new ResourceDictionary()); } set { _resources = value; } }

        public event RoutedEventHandler Loaded;

        /// <summary>The elements this one holds: children, content, items.</summary>
        public virtual IEnumerable<FrameworkElement> LogicalChildren { get { yield break; } }

        public IEnumerable<FrameworkElement> Descendants()
        {
            foreach (var child in LogicalChildren.Where(c => c != null))
            {
                yield return child;
                foreach (var d in child.Descendants()) yield return d;
            }
        }

        internal void AdoptChild(object child)
        {
            var element = child as FrameworkElement;
            if (element == null) return;
            element.Parent = this;
            element.OnDataContextInherited();
        }

        internal void OnDataContextInherited()
        {
            if (HasLocalValue(DataContextProperty) && !Bindings.ContainsKey(DataContextProperty)) return;
            var binding = GetBindingExpression(DataContextProperty);
            if (binding != null) { binding.Refresh(); return; }
            RefreshContextBindings();
            foreach (var child in LogicalChildren.Where(c => c != null)) child.OnDataContextInherited();
        }

        internal override object GetDefaultValue(DependencyProperty dp)
        {
            if (dp == DataContextProperty && Parent != null) return Parent.DataContext;
            return base.GetDefaultValue(dp);
        }

        internal override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == DataContextProperty)
            {
                RefreshContextBindings();
                foreach (var child in LogicalChildren.Where(c => c != null)) child.OnDataContextInherited();
            }
        }

        public object FindName(string name)
        {
            for (var element = this; element != null; element = element.Parent)
            {
                object found;
                if (element.NameScope != null && element.NameScope.TryGetValue(name, out found)) return found;
            }
            return null;
        }

        /// <summary>This element's resource, or its parents', or the application's.</summary>
        public object FindResource(object key)
        {
            for (var element = this; element != null; element = element.Parent)
                if (element._resources != null && element._resources.ContainsKey(key)) return element._resources[key];
            return Application.Current != null && Application.Current.Resources.ContainsKey(key) ? Application.Current.Resources[key] : null;
        }

        /// <summary>Raises Loaded on this element and everything it holds.</summary>
        public void RaiseLoaded()
        {
            if (Loaded != null) Loaded(this, new RoutedEventArgs { OriginalSource = this });
            foreach (var child in LogicalChildren.Where(c => c != null).ToList()) child.RaiseLoaded();
        }
    }

    public class ApplicationHost
    {
        public ApplicationHost() { Settings = new ApplicationHostSettings(); }
        public ApplicationHostSettings Settings { get; private set; }
    }

    public class ApplicationHostSettings
    {
        public bool EnableFrameRateCounter { get; set; }
    }

    public class Application
    {
        public static Application Current { get; private set; }

        public Application()
        {
            Current = this;
            Resources = new ResourceDictionary();
            foreach (var entry in Microsoft.Phone.Theme.Resources()) Resources[entry.Key] = entry.Value;
            ApplicationLifetimeObjects = new List<object>();
            Host = new ApplicationHost();
        }

        public ResourceDictionary Resources { get; set; }
        public IList ApplicationLifetimeObjects { get; private set; }
        public ApplicationHost Host { get; private set; }
        public UIElement RootVisual { get; set; }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;
        public event EventHandler Exit;

        /// <summary>The app has ended.</summary>
        public void RaiseExit()
        {
            if (Exit != null) Exit(this, EventArgs.Empty);
        }

        /// <summary>Hands an exception to UnhandledException; true when the app handled it.</summary>
        public bool RaiseUnhandledException(Exception ex)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(ex, false);
            if (UnhandledException != null) UnhandledException(this, args);
            return args.Handled;
        }

        /// <summary>Loads the XAML embedded under the uri's path into the component.</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            var path = resourceLocator.OriginalString;
            var marker = ";component/";
            // Only the part after ;component/ is used, and the XAML is always read from the
            // component's own assembly. The assembly name in the uri is ignored here, whereas the
            // platform resolves it.
            if (path.Contains(marker)) path = path.Substring(path.IndexOf(marker) + marker.Length);
            XamlReader.LoadInto(component, XamlReader.ReadEmbedded(component.GetType().Assembly, path));
        }

        public static Resources.StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            var path = uriResource.OriginalString.TrimStart('/');
            var stream = Current == null ? null : Current.GetType().Assembly.GetManifestResourceStream(path);
            return stream == null ? null : new Resources.StreamResourceInfo(stream, null);
        }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        /// <summary>
        /// The content type is dropped and the class has no ContentType property, unlike the
        /// platform's StreamResourceInfo, which keeps it.
        /// </summary>
        public StreamResourceInfo(IO.Stream stream, string contentType) { Stream = stream; }
        public IO.Stream Stream { get; private set; }
    }
}

namespace System.ComponentModel
{
    public static class DesignerProperties
    {
        public static bool IsInDesignTool { get { return false; } }
    }
}
