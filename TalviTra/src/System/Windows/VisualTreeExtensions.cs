/*
 * Extension helpers that walk the WPF visual tree. GetVisualAncestor climbs parents until it finds
 * a T. GetVisualChild searches the descendants depth-first, in child order, for the first T.
 * Either returns null when there is no match.
 */
using System.Windows.Media;

namespace System.Windows
{
    public static partial class VisualTreeExtensions
    {
        public static T GetVisualAncestor<T>(this DependencyObject dependencyObject) where T : DependencyObject
        {
            DependencyObject parent = VisualTreeHelper.GetParent(dependencyObject);

            if (parent == null) return null;

            T parentT = parent as T;
            return parentT ?? parent.GetVisualAncestor<T>();
        }

        public static T GetVisualChild<T>(this DependencyObject dependencyObject) where T : DependencyObject
        {
            if (dependencyObject == null) return null;

            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(dependencyObject); i++)
            {
                var child = VisualTreeHelper.GetChild(dependencyObject, i);

                var result = (child as T) ?? GetVisualChild<T>(child);

                if (result != null) return result;
            }

            return null;
        }
    }
}
