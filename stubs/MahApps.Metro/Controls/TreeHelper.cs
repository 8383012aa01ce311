// Stand-in for MahApps.Metro (the UI library), written for this project.
using System.Windows;
using System.Windows.Media;

namespace MahApps.Metro.Controls
{
    public static class TreeHelper
    {
        /// <summary>
        /// Finds the first descendant of parent that is a T named childName, depth first, or null.
        /// The visual tree is searched; an element with no visual children yet (not shown, so not
        /// templated) is searched through its logical children.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }
            int count = parent is Visual ? VisualTreeHelper.GetChildrenCount(parent) : 0;
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    T found = Match<T>(VisualTreeHelper.GetChild(parent, i), childName);
                    if (found != null)
                    {
                        return found;
                    }
                }
                return null;
            }
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                T found = Match<T>(child as DependencyObject, childName);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static T Match<T>(DependencyObject child, string childName) where T : DependencyObject
        {
            if (child == null)
            {
                return null;
            }
            T typed = child as T;
            FrameworkElement element = child as FrameworkElement;
            if (typed != null && element != null && element.Name == childName)
            {
                return typed;
            }
            return FindChild<T>(child, childName);
        }
    }
}
