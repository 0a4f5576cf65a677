// Stand-in for the Windows Phone 7.1 runtime (Silverlight): the controls and panels that the samples use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public enum Orientation { Vertical, Horizontal }

    public class Control : FrameworkElement
    {
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.Register("IsEnabled", typeof(bool), typeof(Control), new PropertyMetadata(true));

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        /// <summary>
        /// These are plain properties here, with no default and no inheritance from the parent
        /// element, unlike Silverlight, where they are dependency properties that inherit down the
        /// tree.
        /// </summary>
        public FontFamily FontFamily { get; set; }
        public double FontSize { get; set; }
        public Brush Foreground { get; set; }
        public Brush Background { get; set; }

        /// <summary>
        /// No focus moves in this stub; it only reports whether the control is enabled and visible,
        /// unlike Silverlight, where Focus moves keyboard focus and returns whether it did.
        /// </summary>
        public bool Focus() => IsEnabled && Visibility == Visibility.Visible;
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        private object _content;

        public object Content
        {
            get { return _content; }
            set
            {
                UIElementCollection.Attach(null, _content);
                _content = value;
                UIElementCollection.Attach(this, value);
            }
        }

        internal string ContentText => _content is UIElement || _content == null ? null : _content.ToString();

        protected internal override string ScreenText => ContentText;

        protected internal override IEnumerable<UIElement> GetVisualChildren()
        {
            if (_content is UIElement)
                yield return (UIElement)_content;
        }
    }

    [ContentProperty("Content")]
    public class UserControl : Control
    {
        private UIElement _content;

        public UIElement Content
        {
            get { return _content; }
            set
            {
                UIElementCollection.Attach(null, _content);
                _content = value;
                UIElementCollection.Attach(this, value);
            }
        }

        protected internal override IEnumerable<UIElement> GetVisualChildren()
        {
            if (_content != null)
                yield return _content;
        }
    }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; private set; }
        public Brush Background { get; set; }

        protected internal override IEnumerable<UIElement> GetVisualChildren() => Children;
    }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public class RowDefinition
    {
        public RowDefinition()
        {
            Height = new GridLength(1, GridUnitType.Star);
        }
        public GridLength Height { get; set; }
    }

    public class ColumnDefinition
    {
        public ColumnDefinition()
        {
            Width = new GridLength(1, GridUnitType.Star);
        }
        public GridLength Width { get; set; }
    }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), null);
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), null);

        public Grid()
        {
            RowDefinitions = new Collection<RowDefinition>();
            ColumnDefinitions = new Collection<ColumnDefinition>();
        }

        public Collection<RowDefinition> RowDefinitions { get; private set; }
        public Collection<ColumnDefinition> ColumnDefinitions { get; private set; }

        public static int GetRow(UIElement element) { return (int)element.GetValue(RowProperty); }
        public static void SetRow(UIElement element, int value) { element.SetValue(RowProperty, value); }
        public static int GetColumn(UIElement element) { return (int)element.GetValue(ColumnProperty); }
        public static void SetColumn(UIElement element, int value) { element.SetValue(ColumnProperty, value); }

        // on screen, the children are shown row by row, then column by column
        protected internal override IEnumerable<UIElement> GetVisualChildren() => Children.OrderBy(GetRow).ThenBy(GetColumn);
    }

    [ContentProperty("Child")]
    public class Border : FrameworkElement
    {
        private UIElement _child;

        public UIElement Child
        {
            get { return _child; }
            set
            {
                UIElementCollection.Attach(null, _child);
                _child = value;
                UIElementCollection.Attach(this, value);
            }
        }

        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Border), null);

        public Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        protected internal override IEnumerable<UIElement> GetVisualChildren()
        {
            if (_child != null)
                yield return _child;
        }
    }

    [ContentProperty("Text")]
    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
        public TextWrapping TextWrapping { get; set; }
        public FontFamily FontFamily { get; set; }
        public double FontSize { get; set; }
        public Brush Foreground { get; set; }

        protected internal override string ScreenText => string.IsNullOrEmpty(Text) ? null : Text;
    }

    public class TextBox : Control
    {
        public string Text { get; set; }
        public TextWrapping TextWrapping { get; set; }

        protected internal override string ScreenText => "[" + Text + "]";

        protected internal override bool OnTyped(string text)
        {
            if (!IsEnabled)
                return false;
            Text = text;
            return true;
        }
    }

    public class Button : ButtonBase
    {
        protected internal override string ScreenText => ContentText == null ? null : "<" + ContentText + ">";
    }

    public class HyperlinkButton : ButtonBase
    {
        public Uri NavigateUri { get; set; }

        protected internal override string ScreenText => ContentText == null ? null : "> " + ContentText;

        protected override void OnClick()
        {
            base.OnClick();
            if (NavigateUri != null)
                Microsoft.Phone.Shell.PhoneHost.Current.Frame.Navigate(NavigateUri);
        }
    }

    public class CheckBox : ToggleButton
    {
        protected internal override string ScreenText => (IsChecked == true ? "[x] " : IsChecked == false ? "[ ] " : "[-] ") + ContentText;
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
        /// <summary>
        /// With no value set this is None here, unlike Silverlight, where Image.Stretch defaults to
        /// Uniform.
        /// </summary>
        public Stretch Stretch { get; set; }

        protected internal override string ScreenText
        {
            get
            {
                var bitmap = Source as Media.Imaging.BitmapSource;
                return bitmap == null ? null : "image " + bitmap.PixelWidth + "x" + bitmap.PixelHeight;
            }
        }
    }

    [ContentProperty("Items")]
    public class ItemsControl : Control
    {
        private IEnumerable _itemsSource;
        private readonly List<UIElement> _containers = new List<UIElement>();

        public ItemsControl()
        {
            // Items added while ItemsSource is set are kept but never shown here, unlike
            // Silverlight, which throws InvalidOperationException on such a change.
            Items = new ObservableCollection<object>();
            ((ObservableCollection<object>)Items).CollectionChanged += (s, e) => { if (_itemsSource == null) Regenerate(); };
        }

        public IList Items { get; private set; }
        public DataTemplate ItemTemplate { get; set; }

        public IEnumerable ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                var old = _itemsSource as INotifyCollectionChanged;
                if (old != null)
                    old.CollectionChanged -= OnSourceChanged;
                _itemsSource = value;
                var changing = value as INotifyCollectionChanged;
                if (changing != null)
                    changing.CollectionChanged += OnSourceChanged;
                Regenerate();
            }
        }

        internal IList<object> ItemList => (_itemsSource ?? Items).Cast<object>().ToList();

        internal IList<UIElement> Containers => _containers;

        private void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Regenerate();
        }

        protected virtual DependencyObject GetContainerForItemOverride() => new ContentControl();

        protected virtual bool IsItemItsOwnContainerOverride(object item) => item is UIElement;

        // One container per item: the item itself when it is an element, else the item template's content
        // (or the item as text) with the item as DataContext.
        internal virtual void Regenerate()
        {
            foreach (var c in _containers)
                UIElementCollection.Attach(null, c);
            _containers.Clear();
            foreach (var item in ItemList)
            {
                UIElement container;
                if (IsItemItsOwnContainerOverride(item))
                    container = (UIElement)item;
                else
                {
                    var cc = (ContentControl)GetContainerForItemOverride();
                    cc.DataContext = item;
                    cc.Content = ItemTemplate != null ? ItemTemplate.LoadContent() : item;
                    container = cc;
                }
                _containers.Add(container);
                UIElementCollection.Attach(this, container);
            }
        }

        protected internal override IEnumerable<UIElement> GetVisualChildren() => _containers;
    }

    public class ListBoxItem : ContentControl
    {
        public bool IsSelected { get; internal set; }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            e.Handled = true;
            var list = VisualParent as ListBox;
            if (list != null)
                list.SelectedIndex = list.Containers.IndexOf(this);
        }
    }

    public class ListBox : Selector
    {
        protected override DependencyObject GetContainerForItemOverride() => new ListBoxItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is ListBoxItem;
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems)
        {
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }
        public IList RemovedItems { get; private set; }
        public IList AddedItems { get; private set; }
    }

    public enum ValidationErrorEventAction { Added, Removed }

    public class ValidationError
    {
        public ValidationError(object errorContent, Exception exception)
        {
            ErrorContent = errorContent;
            Exception = exception;
        }
        public object ErrorContent { get; private set; }
        public Exception Exception { get; private set; }
    }

    public class ValidationErrorEventArgs : RoutedEventArgs
    {
        public ValidationErrorEventArgs(ValidationErrorEventAction action, ValidationError error)
        {
            Action = action;
            Error = error;
        }
        public ValidationErrorEventAction Action { get; private set; }
        public ValidationError Error { get; private set; }
        public bool Handled { get; set; }
    }

    public class Page : UserControl
    {
        public System.Windows.Navigation.NavigationService NavigationService { get; internal set; }
        public System.Windows.Navigation.NavigationContext NavigationContext { get; internal set; }

        protected virtual void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e) { }
        protected virtual void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e) { }
        protected virtual void OnNavigatingFrom(System.Windows.Navigation.NavigatingCancelEventArgs e) { }

        internal void NavigatedTo(System.Windows.Navigation.NavigationEventArgs e) { OnNavigatedTo(e); }
        internal void NavigatedFrom(System.Windows.Navigation.NavigationEventArgs e) { OnNavigatedFrom(e); }
        internal void NavigatingFrom(System.Windows.Navigation.NavigatingCancelEventArgs e) { OnNavigatingFrom(e); }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        protected virtual void OnClick()
        {
            Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// A click fires on any release while enabled, even with no press on this button before,
        /// unlike Silverlight, which clicks only when the press was captured by the same button.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            e.Handled = true;
            if (IsEnabled)
                OnClick();
        }
    }

    public class ToggleButton : ButtonBase
    {
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ToggleButton), new PropertyMetadata(false));

        public bool? IsChecked
        {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        protected override void OnClick()
        {
            // From null this gives true, unlike Silverlight, which goes from null to false; no
            // Checked or Unchecked events are raised here, and there is no three-state cycle.
            IsChecked = IsChecked != true;
            base.OnClick();
        }
    }

    public class Selector : ItemsControl
    {
        private int _selectedIndex = -1;

        public event SelectionChangedEventHandler SelectionChanged;

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set { Select(value); }
        }

        public object SelectedItem
        {
            get { return _selectedIndex >= 0 ? ItemList[_selectedIndex] : null; }
            set { Select(ItemList.IndexOf(value)); }
        }

        private void Select(int index)
        {
            if (index == _selectedIndex)
                return;
            var removed = SelectedItem != null ? new List<object> { SelectedItem } : new List<object>();
            _selectedIndex = index;
            for (int i = 0; i < Containers.Count; i++)
            {
                var item = Containers[i] as ListBoxItem;
                if (item != null)
                    item.IsSelected = i == index;
            }
            var added = SelectedItem != null ? new List<object> { SelectedItem } : new List<object>();
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(removed, added) { OriginalSource = this });
        }

        internal override void Regenerate()
        {
            base.Regenerate();
            if (_selectedIndex >= 0)
            {
                // the items changed: the selection is gone
                _selectedIndex = -1;
                // RemovedItems is empty here even though an item was selected, unlike Silverlight,
                // which lists the deselected item.
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(new List<object>(), new List<object>()) { OriginalSource = this });
            }
        }
    }
}

namespace System.Windows.Shapes
{
    public class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }
    }

    public class Ellipse : Shape
    {
        protected internal override string ScreenText => "ellipse " + Opacity.ToString(Globalization.CultureInfo.InvariantCulture);
    }
}
