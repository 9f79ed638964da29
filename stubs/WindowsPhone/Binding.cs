// Stand-in for the phone: Silverlight's data binding (path from DataContext or Source, follows
// INotifyPropertyChanged, TwoWay writes back).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Markup;

namespace System.Windows.Data
{
    /// <summary>
    /// Only OneWay and TwoWay exist in this stub, while Silverlight's BindingMode also has OneTime.
    /// </summary>
    public enum BindingMode { OneWay, TwoWay }

    public class Binding
    {
        public Binding() { }
        public Binding(string path) { Path = new PropertyPath(path); }
        public PropertyPath Path { get; set; }
        public BindingMode Mode { get; set; }
        public object Source { get; set; }
    }

    public class BindingExpression
    {
        private readonly DependencyObject _target;
        private readonly DependencyProperty _property;
        /// <summary>Each object on the path, with the property of it that the path reads.</summary>
        private readonly List<KeyValuePair<INotifyPropertyChanged, string>> _watched = new List<KeyValuePair<INotifyPropertyChanged, string>>();
        private object _leafOwner;
        private PropertyInfo _leafProperty;
        private bool _updating;

        internal BindingExpression(DependencyObject target, DependencyProperty property, Binding binding)
        {
            _target = target; _property = property; ParentBinding = binding;
        }

        public Binding ParentBinding { get; private set; }

        internal bool UsesDataContext { get { return ParentBinding.Source == null; } }

        private object Root
        {
            get
            {
                if (ParentBinding.Source != null) return ParentBinding.Source;
                var element = _target as FrameworkElement;
                if (element == null) return null;
                // A binding of DataContext itself reads the parent's context.
                if (_property == FrameworkElement.DataContextProperty) return element.Parent == null ? null : element.Parent.DataContext;
                return element.DataContext;
            }
        }

        internal void Refresh()
        {
            Detach();
            object value = Root;
            _leafOwner = null; _leafProperty = null;
            // The path is split on dots only, so an indexed step such as Items[0] finds no
            // property here and gives null, unlike Silverlight, which resolves indexers in a
            // property path.
            var parts = ParentBinding.Path == null ? new string[0] : ParentBinding.Path.Path.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var part in parts)
            {
                if (value == null) break;
                var notify = value as INotifyPropertyChanged;
                if (notify != null) { notify.PropertyChanged += OnSourceChanged; _watched.Add(new KeyValuePair<INotifyPropertyChanged, string>(notify, part)); }
                var property = value.GetType().GetProperty(part, BindingFlags.Public | BindingFlags.Instance);
                if (property == null) { value = null; break; }
                _leafOwner = value; _leafProperty = property;
                // A getter that throws gives no value, as a failed binding does on the phone.
                try { value = property.GetValue(value, null); }
                catch (TargetInvocationException) { value = null; break; }
            }
            _updating = true;
            try { _target.SetValueCore(_property, XamlReader.ConvertValue(value, _property.PropertyType)); }
            finally { _updating = false; }
        }

        private void OnSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.PropertyName) && !_watched.Exists(w => w.Key == sender && w.Value == e.PropertyName)) return;
            if (_target.Dispatcher.CheckAccess()) Refresh();
            else _target.Dispatcher.BeginInvoke(Refresh);
        }

        internal void TargetChanged()
        {
            if (!_updating && ParentBinding.Mode == BindingMode.TwoWay) UpdateSource();
        }

        public void UpdateSource()
        {
            if (_leafOwner == null || _leafProperty == null || !_leafProperty.CanWrite) return;
            object value = _target.GetValue(_property);
            _updating = true;
            try { _leafProperty.SetValue(_leafOwner, XamlReader.ConvertValue(value, _leafProperty.PropertyType), null); }
            finally { _updating = false; }
        }

        internal void Detach()
        {
            foreach (var watched in _watched) watched.Key.PropertyChanged -= OnSourceChanged;
            _watched.Clear();
        }
    }
}

namespace System.Windows
{
    public class PropertyPath
    {
        public PropertyPath(string path) { Path = path; }
        public string Path { get; private set; }
    }
}
