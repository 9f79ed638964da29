/*
 * Depth-first searches over the visual tree: one lazily yields every descendant, the other returns
 * the first descendant of a given type.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace TaldeNex.RalbeZo.Framework.Helpers
{
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// Pre-order: each child is yielded before its own descendants, so for root with children A
        /// (holding A1) and B the order is A, A1, B. Root itself is not yielded.
        /// </summary>
        public static IEnumerable<DependencyObject> GetVisuals(this DependencyObject root)
        {
            int count = VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(root, i);
                yield return child;

                foreach (var descendant in child.GetVisuals())
                    yield return descendant;
            }
        }

        /// <summary>
        /// Uses the same pre-order and stops at the first match; default(T) is null when nothing
        /// matches, since T is a reference type.
        /// </summary>
        public static T GetChild<T>(this DependencyObject root) where T : DependencyObject
        {
            int count = VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(root, i);
                if (child is T)
                    return (T) child;

                var result = GetChild<T>(child);
                if (result != null)
                    return result;
            }

            return default(T);
        }
    }
}
