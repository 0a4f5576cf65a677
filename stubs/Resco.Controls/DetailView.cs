// Stands in for Resco.Controls' DetailView: its children (detail items or any other element) shown one under
// another; its DataContext flows to them.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Resco.Controls
{
    [ContentProperty("Children")]
    public class DetailView : Control
    {
        public DetailView()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; private set; }

        // set by a user's edit
        public bool IsDirty { get; set; }

        // raised before an edit is written
        public event EventHandler<DetailItemValueChangingEventArgs> ValueChanging;

        internal void OnValueChanging(DetailItem item)
        {
            if (ValueChanging != null)
                ValueChanging(item, new DetailItemValueChangingEventArgs());
        }

        protected override IEnumerable<UIElement> GetVisualChildren() => Children;
    }

    public class DetailItemValueChangingEventArgs : EventArgs
    {
    }
}
