// Stand-in for the Windows Phone 7.1 runtime (Silverlight): the element tree, its events and its DataContext.
// There is no layout or rendering: an element tells the phone shell what it shows (ScreenText) and
// which elements it holds (GetVisualChildren).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows
{
    /// <summary>
    /// Models the element tree: each element keeps a VisualParent link, taps and binding validation
    /// errors bubble up along it, and DataContext is read up it until an element sets its own.
    /// RaiseLoaded and RefreshBindings walk down through GetVisualChildren, and RefreshBindings
    /// skips children that hold their own DataContext. UIElementCollection sets that link as
    /// children are added, replaced, removed or cleared, and a parent change refreshes the child's
    /// bindings.
    /// </summary>
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; internal set; }
    }

    public class UIElement : DependencyObject
    {
        public UIElement()
        {
            Opacity = 1.0;
        }

        public Visibility Visibility { get; set; }
        public double Opacity { get; set; }
        public Size RenderSize { get; internal set; }

        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;

        internal UIElement VisualParent;

        // What this element shows on its own line of the screen; null when it shows nothing itself.
        protected internal virtual string ScreenText => null;

        // The elements this one holds, in screen order.
        protected internal virtual IEnumerable<UIElement> GetVisualChildren() => Enumerable.Empty<UIElement>();

        // The user typed text into this element and left it; false when it takes no text.
        protected internal virtual bool OnTyped(string text) => false;

        protected virtual void OnMouseLeftButtonDown(MouseButtonEventArgs e) { }
        protected virtual void OnMouseLeftButtonUp(MouseButtonEventArgs e) { }

        // A tap, routed as Silverlight routes it: MouseLeftButtonDown, MouseLeftButtonUp, then
        // ManipulationCompleted, each bubbling from this element up; handlers skip a handled event.
        internal void Tap()
        {
            var down = new MouseButtonEventArgs { OriginalSource = this };
            var up = new MouseButtonEventArgs { OriginalSource = this };
            var done = new ManipulationCompletedEventArgs { OriginalSource = this };
            for (UIElement e = this; e != null; e = e.VisualParent)
            {
                e.OnMouseLeftButtonDown(down);
                if (!down.Handled && e.MouseLeftButtonDown != null)
                    e.MouseLeftButtonDown(e, down);
            }
            for (UIElement e = this; e != null; e = e.VisualParent)
            {
                e.OnMouseLeftButtonUp(up);
                if (!up.Handled && e.MouseLeftButtonUp != null)
                    e.MouseLeftButtonUp(e, up);
            }
            for (UIElement e = this; e != null; e = e.VisualParent)
            {
                if (e.ManipulationCompleted != null)
                    e.ManipulationCompleted(e, done);
            }
        }
    }

    public class FrameworkElement : UIElement
    {
        private readonly List<BindingExpression> _bindings = new List<BindingExpression>();
        private object _dataContext;
        private bool _hasDataContext;
        private ResourceDictionary _resources;

        public FrameworkElement()
        {
            Width = Height = double.NaN;
        }

        public string Name { get; set; }
        public object Tag { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public Style Style { get; set; }

        public DependencyObject Parent => VisualParent;

        public ResourceDictionary Resources
        {
            get { return _resources ?? (_resources = new ResourceDictionary()); }
            set { _resources = value; }
        }

        internal bool HasResources => _resources != null;

        // the names of the XAML that this element is the root of
        internal Dictionary<string, object> NameScope;

        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;
        public event EventHandler<ValidationErrorEventArgs> BindingValidationError;

        // DataContext is inherited from the parent unless set here; bindings below follow its changes.
        public object DataContext
        {
            get
            {
                if (_hasDataContext)
                    return _dataContext;
                var parent = VisualParent as FrameworkElement;
                return parent != null ? parent.DataContext : null;
            }
            set
            {
                _dataContext = value;
                _hasDataContext = true;
                RefreshBindings();
            }
        }

        public BindingExpression SetBinding(DependencyProperty dp, Binding binding) => AddBinding(new BindingExpression(this, binding, dp, null));

        internal BindingExpression AddBinding(BindingExpression expression)
        {
            _bindings.RemoveAll(b => b.Property == expression.Property && b.ClrProperty == expression.ClrProperty);
            _bindings.Add(expression);
            expression.Refresh();
            return expression;
        }

        internal void RefreshBindings()
        {
            foreach (var b in _bindings.ToArray())
                b.Refresh();
            foreach (var child in GetVisualChildren().OfType<FrameworkElement>())
            {
                if (!child._hasDataContext)
                    child.RefreshBindings();
            }
        }

        // Called when this element joins or leaves a parent.
        internal void SetParent(UIElement parent)
        {
            VisualParent = parent;
            RefreshBindings();
        }

        public object FindName(string name)
        {
            for (FrameworkElement e = this; e != null; e = e.VisualParent as FrameworkElement)
            {
                object found;
                if (e.NameScope != null && e.NameScope.TryGetValue(name, out found))
                    return found;
            }
            return FindDown(this, name);
        }

        private static object FindDown(UIElement e, string name)
        {
            var fe = e as FrameworkElement;
            if (fe != null && fe.Name == name)
                return fe;
            foreach (var child in e.GetVisualChildren())
            {
                var found = FindDown(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        internal void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            foreach (var child in GetVisualChildren().OfType<FrameworkElement>())
                child.RaiseLoaded();
        }

        // A validation error bubbles from the element that failed up to the root.
        protected internal void RaiseBindingValidationError(ValidationErrorEventArgs e)
        {
            e.OriginalSource = this;
            for (var el = this; el != null && !e.Handled; el = el.VisualParent as FrameworkElement)
            {
                if (el.BindingValidationError != null)
                    el.BindingValidationError(el, e);
            }
        }

        internal object FindResource(object key)
        {
            for (var e = this; e != null; e = e.VisualParent as FrameworkElement)
            {
                if (e.HasResources && e.Resources.Contains(key))
                    return e.Resources[key];
            }
            return Application.Current.Resources[key];
        }
    }

    // The children of a panel (or of another element that holds a list of them).
    public class UIElementCollection : Collection<UIElement>
    {
        private readonly UIElement _owner;

        public UIElementCollection(UIElement owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Silverlight throws InvalidOperationException when the added element already has a
        /// parent; this stub adds it anyway and points its VisualParent at this owner, while the
        /// old collection still holds it.
        /// </summary>
        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            Attach(_owner, item);
        }

        protected override void SetItem(int index, UIElement item)
        {
            Attach(null, this[index]);
            base.SetItem(index, item);
            Attach(_owner, item);
        }

        protected override void RemoveItem(int index)
        {
            Attach(null, this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
                Attach(null, item);
            base.ClearItems();
        }

        internal static void Attach(UIElement parent, object child)
        {
            var fe = child as FrameworkElement;
            if (fe != null)
                fe.SetParent(parent);
            else if (child is UIElement)
                ((UIElement)child).VisualParent = parent;
        }
    }
}
