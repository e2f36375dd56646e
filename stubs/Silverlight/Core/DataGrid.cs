// Stand-in for the Silverlight SDK's DataGrid (System.Windows.Controls.Data) and the toolkit's
// ContextMenu: the grid keeps its columns, its items source and its selection, makes a row for each
// item (raising LoadingRow) and a cell element for each column; the menu keeps its items. Nothing is
// drawn. The grid holds the two ScrollBar parts of the Silverlight template, by their part names.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace System.Windows.Controls
{
    public enum DataGridLengthUnitType { Auto, Pixel, SizeToCells, SizeToHeader, Star }

    public struct DataGridLength
    {
        public DataGridLength(double value) : this(value, DataGridLengthUnitType.Pixel) { }
        public DataGridLength(double value, DataGridLengthUnitType type) { Value = value; UnitType = type; }
        public double Value { get; private set; }
        public DataGridLengthUnitType UnitType { get; private set; }
        public static DataGridLength Auto { get { return new DataGridLength(1, DataGridLengthUnitType.Auto); } }
        public bool IsAbsolute { get { return UnitType == DataGridLengthUnitType.Pixel; } }
    }

    public abstract class DataGridColumn : DependencyObject
    {
        internal DataGrid Owner;
        public object Header { get; set; }
        public Style HeaderStyle { get; set; }
        public Style CellStyle { get; set; }
        public bool CanUserSort { get; set; } = true;
        public bool IsReadOnly { get; set; }
        public string SortMemberPath { get; set; }
        public double MinWidth { get; set; }
        public DataGridLength Width { get; set; } = DataGridLength.Auto;
        public Visibility Visibility { get; set; }
        /// <summary>
        /// Gives the set width for a pixel width and MinWidth for every other unit, unlike
        /// Silverlight, which measures headers and cells for auto, star and size-to widths.
        /// </summary>
        public double ActualWidth { get { return Width.IsAbsolute ? Width.Value : MinWidth; } }

        public FrameworkElement GetCellContent(object dataItem)
        {
            if (Owner == null) return null;
            DataGridRow row;
            return Owner.RowOf(dataItem, out row) ? row.Cells[Owner.Columns.IndexOf(this)] : null;
        }

        public FrameworkElement GetCellContent(DataGridRow dataGridRow)
        {
            return dataGridRow.Cells[Owner.Columns.IndexOf(this)];
        }

        internal abstract FrameworkElement MakeCell(object item);
    }

    public abstract class DataGridBoundColumn : DataGridColumn
    {
        public Binding Binding { get; set; }
    }

    public class DataGridTextColumn : DataGridBoundColumn
    {
        internal override FrameworkElement MakeCell(object item)
        {
            var t = new TextBlock();
            if (Binding != null) t.SetBinding(TextBlock.TextProperty, Binding);
            return t;
        }
    }

    public class DataGridTemplateColumn : DataGridColumn
    {
        public DataTemplate CellTemplate { get; set; }
        public DataTemplate CellEditingTemplate { get; set; }
        internal override FrameworkElement MakeCell(object item)
        {
            return CellTemplate == null ? new ContentControl() : CellTemplate.LoadContent() as FrameworkElement;
        }
    }

    public class DataGridRow : Control
    {
        internal readonly List<FrameworkElement> Cells = new List<FrameworkElement>();
        internal override IEnumerable<DependencyObject> LogicalChildren { get { return Cells; } }
    }

    public class DataGridCell : ContentControl { }

    public class DataGridRowEventArgs : EventArgs
    {
        public DataGridRowEventArgs(DataGridRow dataGridRow) { Row = dataGridRow; }
        public DataGridRow Row { get; private set; }
    }

    public class DataGrid : Control
    {
        IEnumerable itemsSource;
        readonly List<DataGridRow> rows = new List<DataGridRow>();
        readonly ScrollBar vertical = new ScrollBar { Name = "VerticalScrollbar" };
        readonly ScrollBar horizontal = new ScrollBar { Name = "HorizontalScrollbar" };
        object selectedItem;

        public DataGrid()
        {
            Columns = new ObservableCollection<DataGridColumn>();
            Columns.CollectionChanged += (s, e) => { foreach (DataGridColumn c in Columns) c.Owner = this; MakeRows(); };
            SelectedItems = new List<object>();
            Adopt(vertical);
            Adopt(horizontal);
        }

        public ObservableCollection<DataGridColumn> Columns { get; private set; }
        /// <summary>
        /// Defaults to true as in Silverlight, but this stub never generates a column from the
        /// items' properties; only columns added to Columns make cells.
        /// </summary>
        public bool AutoGenerateColumns { get; set; } = true;
        public bool IsReadOnly { get; set; }
        public bool CanUserSortColumns { get; set; } = true;
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }
        public Style RowStyle { get; set; }
        public DataGridColumn CurrentColumn { get; set; }
        public IList SelectedItems { get; private set; }

        public event EventHandler<DataGridRowEventArgs> LoadingRow;

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                var old = itemsSource as INotifyCollectionChanged;
                if (old != null) old.CollectionChanged -= OnItemsChanged;
                itemsSource = value;
                var now = value as INotifyCollectionChanged;
                if (now != null) now.CollectionChanged += OnItemsChanged;
                SetSelection(null);
                MakeRows();
            }
        }

        public object SelectedItem
        {
            get { return selectedItem; }
            set { SetSelection(value); }
        }

        public int SelectedIndex
        {
            get { return IndexOf(selectedItem); }
            set { SetSelection(value < 0 ? null : ItemAt(value)); }
        }

        /// <summary>
        /// Does nothing, unlike Silverlight, which scrolls the grid to bring the item's row and the
        /// column into view.
        /// </summary>
        public void ScrollIntoView(object item, DataGridColumn column) { }

        /// <summary>A user's click on the row of an item: the grid selects it.</summary>
        internal void ClickRow(int index)
        {
            if (!TakesMouseInput) return;
            SetSelection(ItemAt(index));
            DataGridRow row = rows[index];
            row.RaiseLeftClick();
        }

        /// <summary>A user's right click on the row of an item: the row hears it, then the grid it bubbles to.</summary>
        internal void RightClickRow(int index)
        {
            rows[index].RaiseRightClick();
            RaiseRightClick(rows[index]);
        }

        /// <summary>A user's click on the button or check box in a row's cell.</summary>
        internal void ClickCell(int index, int column)
        {
            UIElement cell = rows[index].Cells[column];
            (Clickable(cell) ?? cell).RaiseLeftClick();
        }

        static UIElement Clickable(DependencyObject d)
        {
            if (d is ButtonBase) return (UIElement)d;
            foreach (DependencyObject c in Media.VisualTreeHelper.Children(d))
            {
                UIElement b = Clickable(c);
                if (b != null) return b;
            }
            return null;
        }

        internal override IEnumerable<DependencyObject> LogicalChildren
        {
            get
            {
                yield return vertical;
                yield return horizontal;
                foreach (DataGridRow r in rows) yield return r;
            }
        }

        internal bool RowOf(object item, out DataGridRow row)
        {
            int i = IndexOf(item);
            row = i >= 0 && i < rows.Count ? rows[i] : null;
            return row != null;
        }

        /// <summary>
        /// Keeps at most one selected item and raises no SelectionChanged, unlike Silverlight's
        /// DataGrid, which raises SelectionChanged whenever the selection changes.
        /// </summary>
        void SetSelection(object item)
        {
            if (Equals(item, selectedItem)) return;
            selectedItem = item;
            SelectedItems.Clear();
            if (item != null) SelectedItems.Add(item);
        }

        int IndexOf(object item)
        {
            if (item == null || itemsSource == null) return -1;
            int i = 0;
            foreach (object o in itemsSource) { if (Equals(o, item)) return i; i++; }
            return -1;
        }

        object ItemAt(int index)
        {
            int i = 0;
            if (itemsSource != null) foreach (object o in itemsSource) { if (i == index) return o; i++; }
            return null;
        }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (selectedItem != null && IndexOf(selectedItem) < 0) SetSelection(null);
            MakeRows();
        }

        /// <summary>One row a item, one cell a column, each cell's data context the item.</summary>
        void MakeRows()
        {
            rows.Clear();
            if (itemsSource == null) return;
            // Every item gets its row and its LoadingRow at once, unlike Silverlight, which
            // virtualizes rows and raises LoadingRow only as rows come into view.
            foreach (object item in itemsSource)
            {
                var row = new DataGridRow();
                Adopt(row);
                row.DataContext = item;
                foreach (DataGridColumn c in Columns)
                {
                    FrameworkElement cell = c.MakeCell(item) ?? new ContentControl();
                    row.Cells.Add(cell);
                    row.Adopt(cell);
                }
                rows.Add(row);
                if (LoadingRow != null) LoadingRow(this, new DataGridRowEventArgs(row));
            }
        }
    }

    /// <summary>The toolkit's context menu: it keeps its items.</summary>
    public class ContextMenu : ItemsControl { }

    public class MenuItem : HeaderedItemsControl
    {
        public object Icon { get; set; }
        public event RoutedEventHandler Click;

        internal override void RaiseLeftClick()
        {
            base.RaiseLeftClick();
            if (IsEnabled && Click != null) Click(this, new RoutedEventArgs { OriginalSource = this });
        }
    }

    public class HeaderedItemsControl : ItemsControl
    {
        public object Header { get; set; }
    }

    public class Separator : Control { }

    public static class ContextMenuService
    {
        public static readonly DependencyProperty ContextMenuProperty = DependencyProperty.RegisterAttached("ContextMenu", typeof(ContextMenu), typeof(ContextMenuService), null);
        public static void SetContextMenu(DependencyObject element, ContextMenu value) { element.SetValue(ContextMenuProperty, value); }
        public static ContextMenu GetContextMenu(DependencyObject element) { return (ContextMenu)element.GetValue(ContextMenuProperty); }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class DataGridColumnHeader : ContentControl { }
}
