/*
 * Walks up the visual tree from a node, one parent at a time, and returns the first ancestor of
 * type T, or null when the root is passed.
 */
using System.Windows;
using System.Windows.Media;

namespace TelroNor.Public
{
    #region -- VisualTree Ex --

    static class VisualTreeEx
    {
        public static T GetAncestor<T>(this DependencyObject source) where T : DependencyObject
        {
            while ((source = VisualTreeHelper.GetParent(source)) != null && !(source is T)) ;
            return source as T;
        }
    }

    #endregion
}
