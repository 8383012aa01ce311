/*
 * Counts how many times VisualTreeEx.GetAncestor<TreeViewItem> returns non-null when each result
 * is fed back in, so an item whose first lookup returns null has depth 0.
 */
using  System.Windows;
using  System.Windows.Automation.Peers;
using  System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Automation;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace TelroNor.Public
{
    public static class TreeViewItemExt
    {
        public static int GetDepth(this TreeViewItem item)
        {
           int depth = 0;
           while ((item = VisualTreeEx.GetAncestor<TreeViewItem>(item)) != null)
                ++depth;
           return depth;
        }
    }
}
