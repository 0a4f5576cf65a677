/*
 * Builds a demo page that fills the detail view `detailView1` with seven pairs of editor items,
 * one labelled and visible and one unlabelled and collapsed. Each pair member except the links is
 * tied to a property of one shared static `DataObject`. Below the items it appends checkbox panels
 * that toggle each item's visibility, remove or reinsert items, and enable or disable every item
 * at once. The constructor's order matters: `AddItems` fills the item fields and `allItems`, which
 * every later step reads. Each checkbox carries its target item in `Tag`, and the click handlers
 * act on that item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Resco.Controls;
using System.ComponentModel;
using System.Windows.Data;

namespace DynDetailView
{
  public partial class DynDetailViewPage : PhoneApplicationPage
  {
    #region Test data

    /// <summary>
    /// Sample record whose property names match the `DataMember` strings assigned in `BindItems`.
    /// </summary>
    public class DataObject
    {
      public DateTime Date1 { get; set; }
      public DateTime Date2 { get; set; }
      public double Numeric1 { get; set; }
      public double Numeric2 { get; set; }
      public string Text1 { get; set; }
      public string Text2 { get; set; }
      public bool Bool1 { get; set; }
      public bool Bool2 { get; set; }
      public string SelString1 { get; set; }
      public string SelString2 { get; set; }
      public string Pwd1 { get; set; }
      public string Pwd2 { get; set; }

      public DataObject()
      {
        this.Date1 = DateTime.Today;
        this.Date2 = DateTime.Today.AddDays(1);
        this.Numeric1 = 1;
        this.Numeric2 = 2;
        this.Text1 = "text1";
        this.Text2 = "text2";
        this.Bool1 = true;
        this.Bool2 = false;
        // Static initialization of `dataItems` runs before this constructor, so indices 4 and 2
        // give "test 5" and "test 3", both members of the combos' `ItemsSource`.
        this.SelString1 = dataItems[4];
        this.SelString2 = dataItems[2];
        this.Pwd1 = "passwd1";
        this.Pwd2 = "passwd2";
      }

      /// <summary>
      /// The second entry is deliberately long; `combo1` sets `TextWrapping.Wrap` so it can show in
      /// full.
      /// </summary>
      public static List<string> dataItems = new List<string> { "test", "test 2 is longer than the screen, it need TextWrapping to display correctly", "test 3", "test 4", "test 5", "test 6", "test 7", "test 8", "test 9", "test 10" };
    }

    /// <summary>
    /// Static, so every instance of the page uses the same data object.
    /// </summary>
    static DataObject dataObject = new DataObject();
    #endregion


    private DetailItemDateTime datetime1;
    private DetailItemDateTime datetime2;
    private DetailItemNumeric numeric1;
    private DetailItemNumeric numeric2;
    private DetailItemTextBox tb1;
    private DetailItemTextBox tb2;
    private DetailItemCheckBox cb1;
    private DetailItemCheckBox cb2;
    private DetailItemLink link1;
    private DetailItemLink link2;
    private DetailItemComboBox combo1;
    private DetailItemComboBox combo2;
    private DetailItemPasswordBox pwd1;
    private DetailItemPasswordBox pwd2;

    /// <summary>
    /// Holds the 14 items in fixed order: for each kind, item 1 then item 2. `cb_MemberClick` uses
    /// this order to choose reinsertion positions.
    /// </summary>
    private List<DetailItem> allItems;

    /// <summary>
    /// `AddItems` must run first, since `BindItems` and the checkbox builders dereference the item
    /// fields and `allItems`.
    /// </summary>
    public DynDetailViewPage()
    {
      InitializeComponent();

      AddItems();
      BindItems();
      AddVisibilityCheckboxes();
      AddMemberCheckboxes();
      AddEnabledCheckBox();
    }

    private void MyDetailViewLoaded(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// The combos get `ItemsSource` so their selected strings come from `dataItems`. The links get
    /// no `DataMember` and keep the `Value` set in `AddItems`.
    /// </summary>
    void BindItems()
    {
      // DataContext - first attempt of simple solution of DetailView binding
      this.DataContext = dataObject;

      datetime1.DataMember = "Date1";
      datetime2.DataMember = "Date2";
      numeric1.DataMember = "Numeric1";
      numeric2.DataMember = "Numeric2";
      tb1.DataMember = "Text1";
      tb2.DataMember = "Text2";
      cb1.DataMember = "Bool1";
      cb2.DataMember = "Bool2";
      combo1.DataMember = "SelString1";
      combo2.DataMember = "SelString2";
      combo1.ItemsSource = DataObject.dataItems;
      combo2.ItemsSource = DataObject.dataItems;
      pwd1.DataMember = "Pwd1";
      pwd2.DataMember = "Pwd2";
    }

    void item_Constructed(object sender, EventArgs e)
    {

    }

    void item_Loaded(object sender, RoutedEventArgs e)
    {
    }

    void item_Unloaded(object sender, RoutedEventArgs e)
    {
    }

    void item_PrepareEdit(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Creates two items of each kind, registers them in `allItems`, and appends them to the view.
    /// They therefore precede every header and checkbox panel added later.
    /// </summary>
    public void AddItems()
    {
      allItems = new List<DetailItem>();

      Thickness margin = new Thickness(1);
      Visibility vis1 = Visibility.Visible;
      Visibility vis2 = Visibility.Collapsed;

      // DateTime
      datetime1 = new DetailItemDateTime { Name = "date1", Visibility = vis1, Margin = margin, Label = "DetailItemDateTime" };
      // The second item of each pair gets no `Label`. `cb_MemberClick` relies on a null `Label` to
      // tell item 2 from item 1.
      datetime2 = new DetailItemDateTime { Name = "date2", Visibility = vis2, Margin = margin };

      // Numeric
      numeric1 = new DetailItemNumeric { Name = "numeric1", Visibility = vis1, Margin = margin, Label = "DetailItemNumeric" };
      numeric2 = new DetailItemNumeric { Name = "numeric2", Visibility = vis2, Margin = margin };

      // TextBox
      tb1 = new DetailItemTextBox { Name = "textbox1", Visibility = vis1, Margin = margin, Label = "DetailItemTextBox" };
      tb2 = new DetailItemTextBox { Name = "textbox2", Visibility = vis2, Margin = margin };

      // CheckBox
      cb1 = new DetailItemCheckBox { Name = "checkbox1", Visibility = vis1, Margin = margin, Label = "DetailItemCheckBox" };
      cb2 = new DetailItemCheckBox { Name = "checkbox2", Visibility = vis2, Margin = margin };

      // Link
      link1 = new DetailItemLink { Name = "link1", Visibility = vis1, Margin = margin, Value = "Link1", ButtonVisibility = Visibility.Visible, ButtonContent = "...", Label = "DetailItemLink" };
      link2 = new DetailItemLink { Name = "link2", Visibility = vis2, Margin = margin, Value = "Link2", ButtonVisibility = Visibility.Visible, ButtonContent = "..." };

      // ComboBox
      combo1 = new DetailItemComboBox { Name = "Combo1", Visibility = vis1, Margin = margin, UseInlineList = true, TextWrapping = TextWrapping.Wrap, Label = "DetailItemComboBox" };
      combo2 = new DetailItemComboBox { Name = "Combo2", Visibility = vis2, Margin = margin, UseInlineList = false };

      // Password
      pwd1 = new DetailItemPasswordBox { Name = "pwd1", Visibility = vis1, Margin = margin, Value = "pwd1", Label = "DetailItemPasswordBox" };
      pwd2 = new DetailItemPasswordBox { Name = "pwd2", Visibility = vis2, Margin = margin, Value = "pwd2" };

      allItems.Add(datetime1);
      allItems.Add(datetime2);
      allItems.Add(numeric1);
      allItems.Add(numeric2);
      allItems.Add(tb1);
      allItems.Add(tb2);
      allItems.Add(cb1);
      allItems.Add(cb2);
      allItems.Add(link1);
      allItems.Add(link2);
      allItems.Add(combo1);
      allItems.Add(combo2);
      allItems.Add(pwd1);
      allItems.Add(pwd2);

      // The attached handlers are empty; the items are added to the view in list order.
      foreach (var item in allItems)
      {
        item.PrepareEdit += item_PrepareEdit;
        item.Loaded += item_Loaded;
        item.Unloaded += item_Unloaded;
        item.Constructed += item_Constructed;
        detailView1.Children.Add(item);
      }
    }

    /// <summary>
    /// Adds one horizontal row of two checkboxes tagged with `item1` and `item2`. Both start
    /// checked, which suits membership mode because every item starts in the view. In visibility
    /// mode they mirror the current state instead, so item 2 of each pair (collapsed) starts
    /// unchecked.
    /// </summary>
    private void AddCheckboxes(string text, DetailItem item1, DetailItem item2, RoutedEventHandler handler, bool bCheckedByVisibility)
    {
      CheckBox checkBox1 = new CheckBox { Content = text + "1", Tag = item1, IsChecked = true, Width = 200, Margin = cb_margin };
      CheckBox checkBox2 = new CheckBox { Content = text + "2", Tag = item2, IsChecked = true, Margin = cb_margin };

      if (bCheckedByVisibility)
      {
        checkBox1.IsChecked = (item1.Visibility == Visibility.Visible);
        checkBox2.IsChecked = (item2.Visibility == Visibility.Visible);
      }

      checkBox1.Click += handler;
      checkBox2.Click += handler;

      StackPanel panel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new Thickness(0) };
      panel.Children.Add(checkBox1);
      panel.Children.Add(checkBox2);

      detailView1.Children.Add(panel);
    }

    /// <summary>
    /// Adds a header, then one row per kind, in the same kind order as `allItems`.
    /// </summary>
    private void AddCheckboxes(string label, RoutedEventHandler handler, bool bCheckedByVisibility)
    {
      TextBlock hdr = new TextBlock { Text = label, Margin = hdr_margin, Foreground = hdr_brush, FontSize = hdr_fontSize };
      detailView1.Children.Add(hdr);

      AddCheckboxes("Date", datetime1, datetime2, handler, bCheckedByVisibility);
      AddCheckboxes("Numeric", numeric1, numeric2, handler, bCheckedByVisibility);
      AddCheckboxes("Textbox", tb1, tb2, handler, bCheckedByVisibility);
      AddCheckboxes("Checkbox", cb1, cb2, handler, bCheckedByVisibility);
      AddCheckboxes("Link", link1, link2, handler, bCheckedByVisibility);
      AddCheckboxes("Combo", combo1, combo2, handler, bCheckedByVisibility);
      AddCheckboxes("Password", pwd1, pwd2, handler, bCheckedByVisibility);
    }

    void cb_VisibilityClick(object sender, RoutedEventArgs e)
    {
      CheckBox checkBox = (CheckBox)sender;
      // `IsChecked` can be null only for a three-state checkbox; such a click changes nothing.
      if (!checkBox.IsChecked.HasValue)
        return;
      DetailItem item = (DetailItem)checkBox.Tag;
      item.Visibility = checkBox.IsChecked.Value ? Visibility.Visible : Visibility.Collapsed;
    }

    void AddVisibilityCheckboxes()
    {
      AddCheckboxes("which items are visible?", cb_VisibilityClick, true);
    }

    /// <summary>
    /// Reinserts or removes the tagged item. The item stays referenced by its field and `allItems`,
    /// so it can be removed and reinserted repeatedly.
    /// </summary>
    void cb_MemberClick(object sender, RoutedEventArgs e)
    {
      CheckBox checkBox = (CheckBox)sender;
      if (!checkBox.IsChecked.HasValue)
        return;
      DetailItem item = (DetailItem)checkBox.Tag;
      if (checkBox.IsChecked.Value)
      {
        IList col = detailView1.Children;
        // with no twin in the view: after the items that stand before it
        int iIndex = allItems.GetRange(0, allItems.IndexOf(item)).FindAll(col.Contains).Count;
        // If an item of exactly the same type is in the view, the new item goes next to that twin
        // instead. An unlabelled twin is item 2, so the new item goes before it; a labelled twin
        // is item 1, so it goes after. Continuing the example, reinserting `numeric1` finds
        // `numeric2` at index 2 with a null `Label` and inserts at 2.
        for (int i = 0; i < col.Count; i++)
        {
          UIElement el = (UIElement) col[i];
          if (el.GetType() == item.GetType())
          {
            DetailItem item2 = (DetailItem) el;
            iIndex = (item2.Label == null) ? i : (i + 1);
            break;
          }
        }
        col.Insert(iIndex, item);
      }
      else
      {
        detailView1.Children.Remove(item);
        GC.Collect();
      }
    }

    void AddMemberCheckboxes()
    {
      AddCheckboxes("add/remove items", cb_MemberClick, false);
    }

    // Checkbox handling: Text label and IsEnabled CheckBox
    void AddEnabledCheckBox()
    {
      // Checkboxes header
      TextBlock hdr = new TextBlock { Text = "are items enabled?", Margin = hdr_margin, Foreground = hdr_brush, FontSize = hdr_fontSize };
      detailView1.Children.Add(hdr);

      // IsEnabled checkbox
      CheckBox checkBox = new CheckBox { Content = "IsEnabled (All items)", IsChecked = true, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, Margin = cb_margin };
      detailView1.Children.Add(checkBox);
      // One binding shared by all items makes each item's `IsEnabled` follow this checkbox,
      // including items currently removed from the view.
      Binding isEnabledBinding = new Binding("IsChecked") { Source = checkBox };

      foreach (var item in allItems)
      {
        // set pseudo styling
        item.EditorDisabledBackground = new SolidColorBrush(Colors.LightGray);
        item.EditorDisabledForeground = new SolidColorBrush(Colors.DarkGray);
        item.EditorDisabledBorderBrush = new SolidColorBrush(Colors.Gray);
        // These casts throw if the theme resources are not `SolidColorBrush` instances.
        item.EditorFocusedBackground = (SolidColorBrush) App.Current.Resources["PhoneContrastBackgroundBrush"];
        item.EditorFocusedBorderBrush = (SolidColorBrush)App.Current.Resources["PhoneAccentBrush"];

        item.SetBinding(Control.IsEnabledProperty, isEnabledBinding);
      }
    }

    /// <summary>
    /// Negative top and bottom margins pull the checkbox rows closer together.
    /// </summary>
    Thickness cb_margin = new Thickness(0, -16, 0, -16);
    Thickness hdr_margin = new Thickness(10, 20, 0, 2);
    Brush hdr_brush = new SolidColorBrush(Colors.Blue);
    double hdr_fontSize = 30;

  }
}
