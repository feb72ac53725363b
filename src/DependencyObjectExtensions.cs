using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Miviro.SiriusConfig
{
    /// <summary>
    /// Helpers for walking the visual tree and for leaving a grid's edit mode.
    /// </summary>
    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// Drops the edit in progress, cell and row, so the grid's source can be changed safely.
        /// </summary>
        public static void CancelEditingDataGrid(this DataGrid grid)
        {
            grid.CancelEdit(DataGridEditingUnit.Row);
        }

        public static T TryFindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            return FilteringDataGrid.TryFindParent<T>(child);
        }

        /// <summary>
        /// The first descendant of type T, searched depth first; null when there is none.
        /// </summary>
        public static T GetVisualChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T ?? child.GetVisualChild<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
