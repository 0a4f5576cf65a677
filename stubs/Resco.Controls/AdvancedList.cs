// Stand-in for Resco.Controls' AdvancedList: a list of templated items, one of them selected, its item
// containers, the template selector they ask, and PopupHost; written from the ListDetail sample's calls.
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone.Shell;

namespace Resco.Controls
{
    public interface IDataTemplateSelector
    {
        DataTemplate SelectTemplate(object item, DependencyObject container, bool isItemSelected);
    }

    public static class PopupHost
    {
        // the element whose popup is open
        internal static FrameworkElement Owner;

        // true while a popup is open on the page shown
        public static bool IsAnyPopupOpen
        {
            get
            {
                for (var e = Owner; e != null; e = e.Parent as FrameworkElement)
                    if (e == PhoneHost.Current.Page)
                        return true;
                return false;
            }
        }
    }

    public class AdvancedListItem : ContentControl
    {
        internal AdvancedList List;
        internal int Index;

        protected override string ScreenText => Index == List.SelectedIndex ? "(selected)" : null;

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            List.SelectedIndex = Index;
        }
    }

    public class AdvancedList : UserControl
    {
        private readonly StackPanel _panel = new StackPanel();
        private IList _source;
        private int _selected = -1;

        public AdvancedList()
        {
            Content = _panel;
        }

        public DataTemplate ItemTemplate { get; set; }
        public IDataTemplateSelector ItemTemplateSelector { get; set; }

        // a change of the collection drops the selection
        public IList DataSource
        {
            get { return _source; }
            set
            {
                _source = value;
                var changing = value as INotifyCollectionChanged;
                if (changing != null)
                    changing.CollectionChanged += (s, e) => SelectedIndex = -1;
                SelectedIndex = -1;
            }
        }

        public int SelectedIndex
        {
            get { return _selected; }
            set
            {
                _selected = value;
                Fill();
            }
        }

        // One container per item, its template from the selector (asked again on each selection) or ItemTemplate.
        private void Fill()
        {
            _panel.Children.Clear();
            for (int i = 0; i < _source.Count; i++)
            {
                var item = new AdvancedListItem { List = this, Index = i, DataContext = _source[i] };
                var template = ItemTemplateSelector != null ? ItemTemplateSelector.SelectTemplate(_source[i], item, i == _selected) : ItemTemplate;
                item.Content = template.LoadContent();
                _panel.Children.Add(item);
            }
        }
    }
}
