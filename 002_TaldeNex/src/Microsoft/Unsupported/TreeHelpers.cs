/*
 * Extension helpers that walk up the visual tree from an element, yielding each FrameworkElement
 * ancestor nearest first.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Microsoft.Unsupported {
    internal static class TreeHelpers {
        public static IEnumerable<FrameworkElement> GetVisualAncestors(this FrameworkElement node)
        {
            node = node.GetVisualParent();
            while (node != null)
            {
                yield return node;
                node = node.GetVisualParent();
            }
        }

        public static FrameworkElement GetVisualParent(this FrameworkElement node)
        {
            // The as cast gives null for a parent that is not a FrameworkElement, so the ancestor
            // walk stops there even if higher visual parents exist.
            return VisualTreeHelper.GetParent(node) as FrameworkElement;
        }
    }
}
