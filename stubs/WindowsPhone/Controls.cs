// Stand-in for the phone: the System.Windows.Controls types that the apps and their XAML use.
// Nothing is drawn; items controls build their items, buttons run their commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.Register("IsEnabled", typeof(bool), typeof(Control), new PropertyMetadata(true));

        public bool IsEnabled { get { return (bool)GetValue(IsEnabledProperty); } set { SetValue(IsEnabledProperty, value); } }
        public Brush Background { get; set; }
        public Brush Foreground { get; set; }
        public double FontSize { get; set; }
        public FontFamily FontFamily { get; set; }

        public event KeyEventHandler KeyDown;

        /// <summary>
        /// This stub always returns true and moves no focus; on the phone Focus returns false when
        /// the control cannot take focus.
        /// </summary>
        public bool Focus() { return true; }

        internal void RaiseKeyDown(Key key)
        {
            if (KeyDown != null) KeyDown(this, new KeyEventArgs(key));
        }
    }

    /// <summary>A collection that makes its owner the parent of each element added.</summary>
    public class UIElementCollection : Collection<UIElement>
    {
        private readonly FrameworkElement _owner;
        internal UIElementCollection(FrameworkElement owner) { _owner = owner; }
        protected override void InsertItem(int index, UIElement item) { base.InsertItem(index, item); _owner.AdoptChild(item); }
    }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        public Panel() { Children = new UIElementCollection(this); }
        public UIElementCollection Children { get; private set; }
        public Brush Background { get; set; }
        public override IEnumerable<FrameworkElement> LogicalChildren { get { return Children.OfType<FrameworkElement>(); } }
    }

    public class RowDefinition { public object Height { get; set; } }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), null);

        public Grid() { RowDefinitions = new List<RowDefinition>(); }
        public List<RowDefinition> RowDefinitions { get; private set; }
        public static void SetRow(UIElement element, int value) { element.SetValue(RowProperty, value); }
    }

    public class StackPanel : Panel { }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(object), typeof(ContentControl), new PropertyMetadata(OnContentChanged));

        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }

        private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var old = e.OldValue as FrameworkElement;
            if (old != null && old.Parent == d) old.Parent = null;
            ((ContentControl)d).AdoptChild(e.NewValue);
        }

        public override IEnumerable<FrameworkElement> LogicalChildren { get { yield return Content as FrameworkElement; } }
    }

}

namespace System.Windows.Shapes
{
    public class Rectangle : FrameworkElement { }
}

namespace System.Windows.Controls
{

    public class TextBlock : FrameworkElement
    {
        /// <summary>
        /// Defaults to null in this stub; on the phone TextBlock.Text starts as an empty string.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(TextBlock), null);
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public string TextWrapping { get; set; }
        public double FontSize { get; set; }
    }

    public class TextBox : Control
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(TextBox), new PropertyMetadata(""));
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }

        /// <summary>The user types: the text, then Enter if asked.</summary>
        public void Type(string text, bool pressEnter)
        {
            Text = text;
            if (pressEnter) RaiseKeyDown(Key.Enter);
        }
    }

    public class ButtonBase : ContentControl
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(ButtonBase), null);
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(ButtonBase), null);

        public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
        public object CommandParameter { get { return GetValue(CommandParameterProperty); } set { SetValue(CommandParameterProperty, value); } }

        public event RoutedEventHandler Click;

        public override void RaiseTap()
        {
            base.RaiseTap();
            if (!IsEnabled) return;
            if (Click != null) Click(this, new RoutedEventArgs { OriginalSource = this });
            // IsEnabled does not follow CanExecute in this stub; on the phone a button with a
            // command is disabled while CanExecute is false.
            if (Command != null && Command.CanExecute(CommandParameter)) Command.Execute(CommandParameter);
        }
    }

    public class Button : ButtonBase { }

    /// <summary>Draws nothing.</summary>
    public class Image : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(ImageSource), typeof(Image), null);

        public ImageSource Source { get { return (ImageSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public Stretch Stretch { get; set; }
    }

    public class ProgressBar : Control
    {
        public bool IsIndeterminate { get; set; }
        public double LargeChange { get; set; }
    }

    public class ExceptionRoutedEventArgs : RoutedEventArgs
    {
        public Exception ErrorException { get; internal set; }
    }

    /// <summary>
    /// Moves to Playing through the dispatcher when given a source, and raises its events; a file
    /// of the app's own that it does not hold closes it and raises MediaFailed.
    /// </summary>
    public class MediaElement : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(Uri), typeof(MediaElement), new PropertyMetadata(OnSourceChanged));

        public Uri Source { get { return (Uri)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public MediaElementState CurrentState { get; private set; }

        public event RoutedEventHandler CurrentStateChanged;
        public event EventHandler<ExceptionRoutedEventArgs> MediaFailed;

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var media = (MediaElement)d;
            if (e.NewValue == null) { media.ChangeState(MediaElementState.Closed); return; }
            media.ChangeState(MediaElementState.Opening);
            media.Dispatcher.BeginInvoke(() =>
            {
                if (media.Source != e.NewValue) return;
                if (!WindowsPhone.StandIn.AppFiles.IsMissing(media.Source)) { media.ChangeState(MediaElementState.Playing); return; }
                media.ChangeState(MediaElementState.Closed);
                if (media.MediaFailed != null) media.MediaFailed(media, new ExceptionRoutedEventArgs { ErrorException = new IO.FileNotFoundException("No media at " + media.Source.OriginalString) });
            });
        }

        private void ChangeState(MediaElementState state)
        {
            if (CurrentState == state) return;
            CurrentState = state;
            WindowsPhone.StandIn.PhoneLog.Print(this, "media " + (Name ?? "element") + " " + state + (Source == null ? "" : " " + Source.OriginalString));
            if (CurrentStateChanged != null) CurrentStateChanged(this, new RoutedEventArgs());
        }

        public void Pause() { if (CurrentState == MediaElementState.Playing) ChangeState(MediaElementState.Paused); }
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// This stub has no RemovedItems; on the phone the event args also carry the items that
        /// were deselected.
        /// </summary>
        public SelectionChangedEventArgs(IList addedItems) { AddedItems = addedItems; }
        public IList AddedItems { get; private set; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    /// <summary>
    /// Builds a container for each item: ItemsSource through ItemTemplate (its DataContext the
    /// item), or the items themselves when they are elements.
    /// </summary>
    [ContentProperty("Items")]
    public class ItemsControl : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ItemsControl), new PropertyMetadata(OnItemsSourceChanged));

        private readonly List<FrameworkElement> _containers = new List<FrameworkElement>();

        public ItemsControl()
        {
            Items = new ItemCollection();
            // Items is ignored while ItemsSource is set; on the phone, setting ItemsSource while
            // Items holds items throws InvalidOperationException.
            Items.CollectionChanged += (s, e) => { if (ItemsSource == null) Rebuild(); };
        }

        public ItemCollection Items { get; private set; }
        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public DataTemplate ItemTemplate { get; set; }

        /// <summary>The items that show: ItemsSource's when set, else Items.</summary>
        public IList<object> ShownItems { get { return (ItemsSource ?? Items).Cast<object>().ToList(); } }

        public IList<FrameworkElement> Containers { get { return _containers; } }

        public override IEnumerable<FrameworkElement> LogicalChildren { get { return _containers.ToList(); } }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (ItemsControl)d;
            var oldNotify = e.OldValue as INotifyCollectionChanged;
            if (oldNotify != null) oldNotify.CollectionChanged -= control.OnSourceCollectionChanged;
            var newNotify = e.NewValue as INotifyCollectionChanged;
            if (newNotify != null) newNotify.CollectionChanged += control.OnSourceCollectionChanged;
            control.Rebuild();
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) { Rebuild(); }

        /// <summary>
        /// Every change rebuilds all containers, so a container from before the change is dropped;
        /// on the phone only the changed items' containers are made or removed.
        /// </summary>
        protected virtual void Rebuild()
        {
            foreach (var old in _containers) old.Parent = null;
            _containers.Clear();
            foreach (var item in ShownItems)
            {
                var element = item as FrameworkElement;
                if (element == null || ItemsSource != null && ItemTemplate != null)
                {
                    element = ItemTemplate == null ? null : ItemTemplate.LoadContent() as FrameworkElement;
                    if (element == null) element = new ContentControl { Content = Convert.ToString(item) };
                    element.DataContext = item;
                    element = ContainerFor(element, item);
                }
                _containers.Add(element);
                AdoptChild(element);
            }
            OnItemsChanged();
        }

        protected virtual void OnItemsChanged() { }

        /// <summary>The container that holds an item built from the template; the item itself here.</summary>
        protected virtual FrameworkElement ContainerFor(FrameworkElement content, object item) { return content; }
    }

    /// <summary>Selecting it selects it in the list that holds it.</summary>
    public class ItemCollection : ObservableCollection<object> { }

    public class ListBoxItem : ContentControl
    {
        public bool IsSelected
        {
            get { var list = Parent as Selector; return list != null && list.SelectedItem == this; }
            set { var list = Parent as Selector; if (list != null) list.SelectedItem = value ? this : null; }
        }
    }

    public class Selector : ItemsControl
    {
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register("SelectedIndex", typeof(int), typeof(Selector), new PropertyMetadata(-1, OnSelectedIndexChanged));
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(Selector), new PropertyMetadata(OnSelectedItemChanged));

        public int SelectedIndex { get { return (int)GetValue(SelectedIndexProperty); } set { SetValue(SelectedIndexProperty, value); } }
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }

        public event SelectionChangedEventHandler SelectionChanged;

        private bool _syncing;

        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var selector = (Selector)d;
            if (selector._syncing) return;
            var items = selector.ShownItems;
            int index = (int)e.NewValue;
            selector.Select(index >= 0 && index < items.Count ? items[index] : null, index);
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var selector = (Selector)d;
            if (selector._syncing) return;
            selector.Select(e.NewValue, selector.ShownItems.IndexOf(e.NewValue), e.OldValue);
        }

        private void Select(object item, int index, object old = null)
        {
            old = old ?? GetValue(SelectedItemProperty);
            _syncing = true;
            try
            {
                SetValueCore(SelectedItemProperty, item);
                SetValue(SelectedIndexProperty, item == null ? -1 : index);
            }
            finally { _syncing = false; }
            if (Equals(old, item)) return;
            OnSelected(index);
            if (SelectionChanged != null)
                SelectionChanged(this, new SelectionChangedEventArgs(item == null ? new object[0] : new[] { item }));
        }

        protected virtual void OnSelected(int index) { }

        protected override void OnItemsChanged()
        {
            var items = ShownItems;
            if (SelectedItem != null && !items.Contains(SelectedItem)) Select(null, -1);
        }
    }

    public class ListBox : Selector
    {
        /// <summary>
        /// Does nothing in this stub; on the phone it scrolls the list to the item.
        /// </summary>
        public void ScrollIntoView(object item) { }
    }
}
