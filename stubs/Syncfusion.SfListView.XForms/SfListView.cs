// Stand-in for Syncfusion's SfListView (not served): a Forms view that holds its items, grouping,
// layout and selection, and raises its events when the head or a test delivers a user's tap,
// double tap or selection through TapItem, DoubleTapItem and ToggleSelection. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum ItemType { Record, GroupHeader, Header, Footer, LoadMore }

    public enum SelectionMode { None, Single, SingleDeselect, Multiple }

    public abstract class LayoutBase
    {
    }

    public class GridLayout : LayoutBase
    {
        public int SpanCount { get; set; } = 1;
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemType ItemType { get; set; }
        public object ItemData { get; set; }
    }

    public class ItemDoubleTappedEventArgs : ItemTappedEventArgs
    {
    }

    public class ItemSelectionChangedEventArgs : EventArgs
    {
        public IList<object> AddedItems { get; set; }
        public IList<object> RemovedItems { get; set; }
    }

    public class SfListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), null);

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate { get; set; }
        public DataTemplate GroupHeaderTemplate { get; set; }
        public DataSource.DataSource DataSource { get; set; } = new DataSource.DataSource();
        public LayoutBase LayoutManager { get; set; } = new GridLayout();
        public SelectionMode SelectionMode { get; set; } = SelectionMode.Single;
        public Color SelectionBackgroundColor { get; set; }
        public bool IsScrollBarVisible { get; set; } = true;
        public double ItemSize { get; set; }
        public Thickness ItemSpacing { get; set; }
        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<ItemDoubleTappedEventArgs> ItemDoubleTapped;
        public event EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;

        /// <summary>The items as the list shows them: in groups by the first group descriptor, else one group.</summary>
        public IEnumerable<IGrouping<object, object>> Groups()
        {
            var items = (ItemsSource ?? new object[0]).Cast<object>();
            var property = DataSource.GroupDescriptors.FirstOrDefault()?.PropertyName;
            return items.GroupBy(i => property == null ? null : i.GetType().GetProperty(property)?.GetValue(i));
        }

        /// <summary>A user's tap on an item; a selecting list selects or deselects it as its mode says.</summary>
        public void TapItem(object item)
        {
            ItemTapped?.Invoke(this, new ItemTappedEventArgs { ItemType = ItemType.Record, ItemData = item });
            if (SelectionMode != SelectionMode.None)
                ToggleSelection(item);
        }

        public void DoubleTapItem(object item)
        {
            ItemDoubleTapped?.Invoke(this, new ItemDoubleTappedEventArgs { ItemType = ItemType.Record, ItemData = item });
        }

        /// <summary>Selects the item, or deselects it when it is selected and the mode allows it.</summary>
        public void ToggleSelection(object item)
        {
            var added = new List<object>();
            var removed = new List<object>();
            if (SelectedItems.Contains(item))
            {
                if (SelectionMode == SelectionMode.Single)
                    return;
                SelectedItems.Remove(item);
                removed.Add(item);
            }
            else
            {
                if (SelectionMode != SelectionMode.Multiple)
                {
                    removed.AddRange(SelectedItems);
                    SelectedItems.Clear();
                }
                SelectedItems.Add(item);
                added.Add(item);
            }
            SelectionChanged?.Invoke(this, new ItemSelectionChangedEventArgs { AddedItems = added, RemovedItems = removed });
        }
    }
}
