// Stand-in for the Windows Phone 7.1 runtime (Silverlight): one-way data binding.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace System.Windows.Data
{
    /// <summary>
    /// Keeps only Path and Source and always binds one way. Silverlight's Binding also has Mode,
    /// Converter and other settings, and with Mode TwoWay it writes the target's changes back to
    /// the source.
    /// </summary>
    public class Binding
    {
        public Binding() { }
        public Binding(string path)
        {
            Path = new PropertyPath(path);
        }
        public PropertyPath Path { get; set; }
        public object Source { get; set; }
    }

    // Follows the source (Binding.Source, else the target's DataContext) along the path, and sets the
    // target again whenever the DataContext or a property on the path changes.
    public class BindingExpression
    {
        private readonly FrameworkElement _target;
        private readonly Binding _binding;
        private readonly List<Action> _unhook = new List<Action>();

        internal BindingExpression(FrameworkElement target, Binding binding, DependencyProperty property, PropertyInfo clrProperty)
        {
            _target = target;
            _binding = binding;
            Property = property;
            ClrProperty = clrProperty;
        }

        internal DependencyProperty Property { get; private set; }
        internal PropertyInfo ClrProperty { get; private set; }

        internal void Refresh()
        {
            foreach (var unhook in _unhook)
                unhook();
            _unhook.Clear();
            object value = _binding.Source ?? _target.DataContext;
            string path = _binding.Path == null ? "" : _binding.Path.Path;
            foreach (string part in path.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (value == null)
                    break;
                Watch(value, part);
                var prop = value.GetType().GetProperty(part);
                value = prop == null ? null : prop.GetValue(value, null);
            }
            Type type = Property != null ? Property.PropertyType : ClrProperty.PropertyType;
            value = Markup.XamlConvert.ToType(value, type);
            if (Property != null)
                _target.SetValue(Property, value);
            else
                ClrProperty.SetValue(_target, value, null);
        }

        private void Watch(object source, string name)
        {
            var notifying = source as INotifyPropertyChanged;
            if (notifying != null)
            {
                PropertyChangedEventHandler handler = (s, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                        Refresh();
                };
                notifying.PropertyChanged += handler;
                _unhook.Add(() => notifying.PropertyChanged -= handler);
            }
            var dependency = source as DependencyObject;
            if (dependency != null)
            {
                Action<DependencyProperty> handler = dp =>
                {
                    if (dp.Name == name)
                        Refresh();
                };
                dependency.ValueChanged += handler;
                _unhook.Add(() => dependency.ValueChanged -= handler);
            }
        }
    }
}

namespace System.Windows
{
    public class PropertyPath
    {
        public PropertyPath(string path)
        {
            Path = path;
        }
        public string Path { get; private set; }
    }
}
