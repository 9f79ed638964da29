// Stand-in for the phone: Silverlight's dependency-property store, written for the apps' callers.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) : this(defaultValue, null) { }
        public PropertyMetadata(PropertyChangedCallback propertyChangedCallback) : this(null, propertyChangedCallback) { }
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            DefaultValue = defaultValue;
            PropertyChangedCallback = propertyChangedCallback;
        }
        public object DefaultValue { get; private set; }
        public PropertyChangedCallback PropertyChangedCallback { get; private set; }
    }

    public class DependencyPropertyChangedEventArgs : EventArgs
    {
        public DependencyPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue)
        {
            Property = property; OldValue = oldValue; NewValue = newValue;
        }
        public DependencyProperty Property { get; private set; }
        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    public class DependencyProperty
    {
        private DependencyProperty(Type propertyType, PropertyMetadata metadata)
        {
            PropertyType = propertyType;
            Metadata = metadata ?? new PropertyMetadata(null);
        }

        public Type PropertyType { get; private set; }
        public PropertyMetadata Metadata { get; private set; }

        /// <summary>
        /// The name and owner type are not kept in this stub.
        /// </summary>
        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty(propertyType, typeMetadata);
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return new DependencyProperty(propertyType, defaultMetadata);
        }

        public object DefaultValue
        {
            get
            {
                if (Metadata.DefaultValue != null || !PropertyType.IsValueType) return Metadata.DefaultValue;
                return Activator.CreateInstance(PropertyType);
            }
        }

        /// <summary>The static field "NameProperty" on the type or its bases, or null.</summary>
        public static DependencyProperty Find(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var field = t.GetField(name + "Property", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (field != null && field.FieldType == typeof(DependencyProperty)) return (DependencyProperty)field.GetValue(null);
            }
            return null;
        }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> _values = new Dictionary<DependencyProperty, object>();
        internal readonly Dictionary<DependencyProperty, BindingExpression> Bindings = new Dictionary<DependencyProperty, BindingExpression>();

        public Dispatcher Dispatcher { get { return Deployment.Current.Dispatcher; } }

        public object GetValue(DependencyProperty dp)
        {
            object value;
            if (_values.TryGetValue(dp, out value)) return value;
            return GetDefaultValue(dp);
        }

        internal virtual object GetDefaultValue(DependencyProperty dp) { return dp.DefaultValue; }

        internal bool HasLocalValue(DependencyProperty dp) { return _values.ContainsKey(dp); }

        /// <summary>Setting a bound property by hand drops a OneWay binding, as on the phone.</summary>
        public void SetValue(DependencyProperty dp, object value)
        {
            BindingExpression expression;
            if (Bindings.TryGetValue(dp, out expression))
            {
                if (expression.ParentBinding.Mode == BindingMode.TwoWay) { SetValueCore(dp, value); expression.TargetChanged(); return; }
                if (expression.ParentBinding.Mode == BindingMode.OneWay) ClearBinding(dp);
            }
            SetValueCore(dp, value);
        }

        internal void SetValueCore(DependencyProperty dp, object value)
        {
            var old = GetValue(dp);
            // The value is stored without checks; on the phone SetValue throws ArgumentException
            // for a value of the wrong type and UnauthorizedAccessException off the UI thread.
            _values[dp] = value;
            if (!Equals(old, value)) OnPropertyChanged(new DependencyPropertyChangedEventArgs(dp, old, value));
        }

        internal void ClearBinding(DependencyProperty dp)
        {
            BindingExpression expression;
            if (Bindings.TryGetValue(dp, out expression)) { expression.Detach(); Bindings.Remove(dp); }
        }

        internal virtual void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property.Metadata.PropertyChangedCallback != null) e.Property.Metadata.PropertyChangedCallback(this, e);
        }

        public BindingExpression SetBinding(DependencyProperty dp, Binding binding)
        {
            ClearBinding(dp);
            var expression = new BindingExpression(this, dp, binding);
            Bindings[dp] = expression;
            expression.Refresh();
            return expression;
        }

        public BindingExpression GetBindingExpression(DependencyProperty dp)
        {
            BindingExpression expression;
            return Bindings.TryGetValue(dp, out expression) ? expression : null;
        }

        internal void RefreshContextBindings()
        {
            foreach (var expression in new List<BindingExpression>(Bindings.Values))
                if (expression.UsesDataContext) expression.Refresh();
        }
    }
}
