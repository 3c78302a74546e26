/*
 * Extension methods that reach the row and cell containers of a virtualizing DataGrid. When a
 * container has not been generated, they force layout and scroll the item into view, then query
 * the container again. GetCell by indices goes through GetRow and then the row overload. The row
 * overload finds the cell presenter by a depth-first search of the visual tree.
 */
using System.Windows;
using System.Windows.Media;         // VisualTreeHelper
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using PrivoVan;


namespace Calendar1.Utilities
{
    public static class DgrAccess
    {
        public static DataGridRow GetSelectedRow(this DataGrid grid)
        {
            // Returns null when the selected row has no generated container, for example when it
            // is scrolled out of a virtualized view.
            return (DataGridRow)grid.ItemContainerGenerator.ContainerFromItem(grid.SelectedItem);
        }


        public static DataGridRow GetRow(this DataGrid grid, int index)
        {
            // With virtualization, rows out of view have no container yet. Scrolling index into
            // view generates one for the second lookup. An index outside Items throws at the
            // scroll step.
            DataGridRow row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(index);
            if (row == null)
            {
                grid.UpdateLayout();
                grid.ScrollIntoView(grid.Items[index]);
                row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(index);
            }
            return row;
        }


        public static DataGridCell GetCell(this DataGrid grid, DataGridRow row, int column)
        {
            if (row != null)
            {
                DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(row);
                if (presenter == null)
                {
                    // The presenter exists only once the cells are generated; scrolling the row's
                    // data item to the column forces that.
                    grid.ScrollIntoView(row.Item, grid.Columns[column]);
                    presenter = GetVisualChild<DataGridCellsPresenter>(row);
                }
                // The column index counts the presenter's generated cells, so it must be within
                // the grid's column count.
                return (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
            }
            return null;
        }


        public static DataGridCell GetCell(this DataGrid grid, int row, int column)
        {
            DataGridRow rowContainer = grid.GetRow(row);
            return grid.GetCell(rowContainer, column);
        }

        /// <summary>
        /// Searches depth-first: each child is checked before its subtree, and the search stops at
        /// the first match. It returns null when nothing matches.
        /// </summary>
        public static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default(T);

            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }
    }

}
