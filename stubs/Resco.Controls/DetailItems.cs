// Stands in for Resco.Controls' detail items: an item shows the DataContext's property named by DataMember
// ("Label: value") and writes an edit back to it, converted to the property's type.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Resco.Controls
{
    public class DetailItem : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(DetailItem), null);

        private string _dataMember;

        public DetailItem()
        {
            Loaded += (s, e) => { if (Constructed != null) Constructed(this, EventArgs.Empty); };
        }

        public event EventHandler PrepareEdit;
        public event EventHandler Constructed;

        public string Label { get; set; }
        public Brush EditorDisabledBackground { get; set; }
        public Brush EditorDisabledForeground { get; set; }
        public Brush EditorDisabledBorderBrush { get; set; }
        public Brush EditorFocusedBackground { get; set; }
        public Brush EditorFocusedBorderBrush { get; set; }

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        // Value follows the DataContext's property of this name.
        public string DataMember
        {
            get { return _dataMember; }
            set
            {
                _dataMember = value;
                SetBinding(ValueProperty, new Binding(value));
            }
        }

        protected virtual string Text => Value is DateTime ? ((DateTime)Value).ToString("yyyy-MM-dd") : Convert.ToString(Value, CultureInfo.InvariantCulture);

        protected override string ScreenText => Label == null ? Text : Label + ": " + Text;

        protected override bool OnTyped(string text) => Edit(text);

        // A disabled item refuses edits; PrepareEdit comes before the edit.
        protected bool StartEdit()
        {
            if (IsEnabled && PrepareEdit != null)
                PrepareEdit(this, EventArgs.Empty);
            return IsEnabled;
        }

        protected bool Edit(object value) => StartEdit() && Write(value);

        // Writes the value to the DataContext's property; a value that does not convert is refused.
        protected bool Write(object value)
        {
            object source = DataContext;
            var prop = source == null || DataMember == null ? null : source.GetType().GetProperty(DataMember);
            var view = Parent as DetailView;
            try
            {
                if (prop != null)
                    value = Convert.ChangeType(value, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return false;
            }
            if (view != null)
                view.OnValueChanging(this);
            try
            {
                if (prop != null)
                    prop.SetValue(source, value, null);
            }
            catch (TargetInvocationException ex)
            {
                // the data object refuses the value
                RaiseBindingValidationError(new ValidationErrorEventArgs(ValidationErrorEventAction.Added, new ValidationError(ex.InnerException.Message, ex.InnerException)));
                return false;
            }
            Value = value;
            if (view != null)
                view.IsDirty = true;
            return true;
        }
    }

    public class DetailItemDateTime : DetailItem
    {
    }

    public class DetailItemNumeric : DetailItem
    {
    }

    public class DetailItemTextBox : DetailItem
    {
    }

    public class DetailItemPasswordBox : DetailItem
    {
        protected override string Text => new string('*', (base.Text ?? "").Length);
    }

    // A tap toggles it.
    public class DetailItemCheckBox : DetailItem
    {
        protected override string Text => true.Equals(Value) ? "[x]" : "[ ]";

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e) => Edit(!true.Equals(Value));
    }

    public class DetailItemLink : DetailItem
    {
        public Visibility ButtonVisibility { get; set; }
        public object ButtonContent { get; set; }

        protected override string Text => ButtonVisibility == Visibility.Visible ? base.Text + " <" + ButtonContent + ">" : base.Text;
    }

    // A tap opens its list (inline under the item, or in a popup); tapping an entry chooses it and closes the list.
    public class DetailItemComboBox : DetailItem
    {
        private readonly EntryList _list = new EntryList();
        private bool _open;

        public DetailItemComboBox()
        {
            _list.Combo = this;
            _list.SelectionChanged += (s, e) =>
            {
                if (_list.SelectedItem == null)
                    return;
                _open = false;
                PopupHost.Owner = null;
                Write(Member(_list.SelectedItem, SelectedValuePath));
                _list.SelectedIndex = -1;
            };
        }

        public IEnumerable ItemsSource
        {
            get { return _list.ItemsSource; }
            set { _list.ItemsSource = value; }
        }

        public bool UseInlineList { get; set; }
        public TextWrapping TextWrapping { get; set; }
        public string DisplayMemberPath { get; set; }
        public string SelectedValuePath { get; set; }

        // it shows the DisplayMemberPath of the entry whose SelectedValuePath is its value
        protected override string Text
        {
            get
            {
                foreach (var entry in ItemsSource)
                    if (Equals(Member(entry, SelectedValuePath), Value))
                        return Convert.ToString(Member(entry, DisplayMemberPath));
                return base.Text;
            }
        }

        private static object Member(object entry, string path) => path == null ? entry : entry.GetType().GetProperty(path).GetValue(entry, null);

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            _open = StartEdit() && !_open;
            _list.IsPopup = !UseInlineList;
            PopupHost.Owner = _open && _list.IsPopup ? this : null;
        }

        protected override System.Collections.Generic.IEnumerable<UIElement> GetVisualChildren()
        {
            if (_open)
                yield return _list;
        }

        private class EntryList : ListBox
        {
            internal bool IsPopup;

            internal DetailItemComboBox Combo;

            protected override string ScreenText => IsPopup ? "popup" : null;

            protected override DependencyObject GetContainerForItemOverride() => new Entry();
        }

        private class Entry : ListBoxItem
        {
            protected override string ScreenText => Convert.ToString(Member(Content, ((EntryList)Parent).Combo.DisplayMemberPath));
        }
    }
}
