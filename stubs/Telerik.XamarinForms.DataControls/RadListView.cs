// Stand-in for Telerik's RadListView (not served): a Forms view that holds its items, layout and
// selection, and raises its events when the head or a test delivers a user's tap, selection, swipe
// or drag through TapItem, ToggleSelection, SwipeItem and DragItem. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataControls.ListView
{
    public class ListViewItemStyle
    {
        public Color BackgroundColor { get; set; }
    }

    public class ListViewTemplateCell : ViewCell
    {
    }

    public abstract class ListViewLayoutBase
    {
        public double ItemLength { get; set; } = -1;
        public double VerticalItemSpacing { get; set; }
        public double HorizontalItemSpacing { get; set; }
    }

    public class ListViewGridLayout : ListViewLayoutBase
    {
        public int SpanCount { get; set; } = 1;
    }

    public class ItemTapEventArgs : EventArgs
    {
        public object Item { get; set; }
    }

    public class ItemSwipeStartingEventArgs : EventArgs
    {
        public object Item { get; set; }
    }

    public class ItemSwipeCompletedEventArgs : EventArgs
    {
        public object Item { get; set; }
        public double Offset { get; set; }
    }
}

namespace Telerik.XamarinForms.DataControls
{
    public enum SelectionMode { None, Single, Multiple }

    public class RadListView : View
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RadListView), null);

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate { get; set; }
        public ListViewItemStyle ItemStyle { get; set; }
        public ListViewItemStyle SelectedItemStyle { get; set; }
        public ListViewItemStyle PressedItemStyle { get; set; }
        public ListViewLayoutBase LayoutDefinition { get; set; }
        public SelectionMode SelectionMode { get; set; } = SelectionMode.Single;
        public bool IsItemSwipeEnabled { get; set; }
        public bool IsItemsReorderEnabled { get; set; }
        public ObservableCollection<object> SelectedItems { get; } = new ObservableCollection<object>();

        public event EventHandler<ItemTapEventArgs> ItemTapped;
        public event EventHandler<NotifyCollectionChangedEventArgs> SelectionChanged;
        public event EventHandler<ItemSwipeStartingEventArgs> ItemSwipeStarting;
        public event EventHandler<ItemSwipeCompletedEventArgs> ItemSwipeCompleted;

        /// <summary>A user's tap on an item; a selecting list also selects or deselects it.</summary>
        public void TapItem(object item)
        {
            ItemTapped?.Invoke(this, new ItemTapEventArgs { Item = item });
            if (SelectionMode != SelectionMode.None)
                ToggleSelection(item);
        }

        public void ToggleSelection(object item)
        {
            if (SelectedItems.Contains(item))
            {
                SelectedItems.Remove(item);
                SelectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item));
                return;
            }
            if (SelectionMode == SelectionMode.Single && SelectedItems.Count > 0)
            {
                var old = SelectedItems[0];
                SelectedItems.Clear();
                SelectedItems.Add(item);
                SelectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, old));
                return;
            }
            SelectedItems.Add(item);
            SelectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item));
        }

        /// <summary>A user's horizontal swipe of an item by offset.</summary>
        public void SwipeItem(object item, double offset)
        {
            if (!IsItemSwipeEnabled)
                return;
            ItemSwipeStarting?.Invoke(this, new ItemSwipeStartingEventArgs { Item = item });
            ItemSwipeCompleted?.Invoke(this, new ItemSwipeCompletedEventArgs { Item = item, Offset = offset });
        }

        /// <summary>
        /// The body is empty in this stub, so a swiped item stays as it was; Telerik's RadListView
        /// slides the swiped item back to its resting place.
        /// </summary>
        public void EndItemSwipe(bool animate = true)
        {
        }

        /// <summary>A user's drag of an item to a new position; the list moves it within its items.</summary>
        public void DragItem(object item, int newIndex)
        {
            if (!IsItemsReorderEnabled || !(ItemsSource is IList items))
                return;
            var oldIndex = items.IndexOf(item);
            if (oldIndex < 0)
                return;
            // This call needs the source to have a public Move(int, int), as ObservableCollection
            // has; in this stub another IList leaves GetMethod null and Invoke throws.
            items.GetType().GetMethod("Move", new[] { typeof(int), typeof(int) }).Invoke(items, new object[] { oldIndex, newIndex });
        }
    }
}
