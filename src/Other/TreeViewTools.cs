/*
 * Finds, selects and expands TreeView nodes by their data item rather than by their container. WPF
 * creates a TreeViewItem only after its parent has been expanded and laid out, so
 * GetItemFromObject descends by temporarily expanding each level. SelectObject and ExpandObject do
 * nothing when that search returns null. VisualUpwardSearch walks toward the root instead, from
 * any element to its nearest ancestor of a given type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace TelroNor.Other
{
    /// <summary>
    /// 树控件的查找、选中、展开
    /// </summary>
    public static class TreeViewTools
    {
        /// <summary>
        /// 选中（或取消选中）树中显示该对象的节点
        /// </summary>
        public static void SelectObject(TreeView treeView, object item, bool select)
        {
            TreeViewItem container = GetItemFromObject(treeView, item);
            if (container != null)
            {
                container.IsSelected = select;
            }
        }

        /// <summary>
        /// 展开（或折叠）显示该对象的节点
        /// </summary>
        public static void ExpandObject(ItemsControl itemsControl, object item, bool expand = true)
        {
            TreeViewItem container = GetItemFromObject(itemsControl, item);
            if (container != null)
            {
                container.IsExpanded = expand;
            }
        }

        /// <summary>
        /// 向上查找最近的T类型元素，找不到时为null
        /// </summary>
        public static T VisualUpwardSearch<T>(DependencyObject source) where T : DependencyObject
        {
            while (source != null && !(source is T))
            {
                // VisualTreeHelper.GetParent accepts only Visual or Visual3D elements; any other
                // element, such as a text Run, is followed through the logical tree.
                if (source is Visual || source is Visual3D)
                {
                    source = VisualTreeHelper.GetParent(source);
                }
                else
                {
                    source = LogicalTreeHelper.GetParent(source);
                }
            }
            return source as T;
        }

        /// <summary>
        /// 取显示该对象的节点，含各级子节点；节点的容器在其上级展开并更新布局后才生成，
        /// 故沿路径展开查找，未找到的节点恢复原状；找不到时为null
        /// </summary>
        public static TreeViewItem GetItemFromObject(ItemsControl itemsControl, object item)
        {
            // This level's own containers are checked first; after that, each child's subtree is
            // searched depth-first.
            TreeViewItem found = itemsControl.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
            if (found != null)
            {
                return found;
            }
            foreach (object child in itemsControl.Items)
            {
                TreeViewItem childItem = itemsControl.ItemContainerGenerator.ContainerFromItem(child) as TreeViewItem;
                if (childItem != null)
                {
                    bool expanded = childItem.IsExpanded;
                    // Expanding the child and running UpdateLayout generates its containers, so
                    // the recursive ContainerFromItem calls can find them.
                    childItem.IsExpanded = true;
                    childItem.UpdateLayout();
                    found = GetItemFromObject(childItem, item);
                    if (found != null)
                    {
                        return found;
                    }
                    // A subtree that did not contain the item returns to its previous expand
                    // state. On success the whole path stays expanded, so the found node is
                    // visible.
                    childItem.IsExpanded = expanded;
                }
            }
            return null;
        }

        /// <summary>
        /// 展开（或折叠）树中的所有节点
        /// </summary>
        public static void ExpandAll(ItemsControl itemsControl, bool expand)
        {
            foreach (object child in itemsControl.Items)
            {
                TreeViewItem childItem = itemsControl.ItemContainerGenerator.ContainerFromItem(child) as TreeViewItem;
                if (childItem != null)
                {
                    // UpdateLayout generates this node's child containers, so the recursive call
                    // can reach the next level. Children without a generated container are
                    // skipped.
                    childItem.IsExpanded = expand;
                    childItem.UpdateLayout();
                    ExpandAll(childItem, expand);
                }
            }
        }

        /// <summary>
        /// 取上一级节点，顶层节点为null
        /// </summary>
        public static TreeViewItem GetParentItem(TreeViewItem item)
        {
            // For a top-level node, ItemsControlFromItemContainer returns the TreeView itself, and
            // the as-cast turns that into null.
            return ItemsControl.ItemsControlFromItemContainer(item) as TreeViewItem;
        }
    }
}
