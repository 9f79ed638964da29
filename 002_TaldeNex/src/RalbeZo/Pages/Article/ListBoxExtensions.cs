/*
 * Defines an attached property that fills a ListBox with hand-built ListBoxItems instead of
 * binding ItemsSource. When the property changes, each item of the new sequence gets a fresh copy
 * of the ListBox's ItemTemplate as content and the item itself as DataContext. Existing items are
 * not cleared, so a later change appends a second set.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace TaldeNex.RalbeZo.Pages.Article
{
    public static class ListBoxExtensions
    {
        public static readonly DependencyProperty NonVirtualizedItemsSourceProperty =
            DependencyProperty.RegisterAttached("NonVirtualizedItemsSource", 
                                                typeof (IEnumerable), 
                                                typeof (ListBoxExtensions), 
                                                new PropertyMetadata(
                                                    OnNonVirtualizedItemsSourceChanged));

        public static void SetNonVirtualizedItemsSource(ListBox o, IEnumerable value)
        {
            o.SetValue(NonVirtualizedItemsSourceProperty, value);
        }

        public static IEnumerable GetNonVirtualizedItemsSource(ListBox o)
        {
            return (IEnumerable) o.GetValue(NonVirtualizedItemsSourceProperty);
        }
        private static void OnNonVirtualizedItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var listBox = (ListBox) d;
            var itemSource = (IEnumerable) e.NewValue;

            CreateNonVirtualizedItemsBasedOn(listBox, listBox.ItemTemplate, itemSource);
        }

        /// <summary>
        /// The ItemTemplate is read at the moment of the change, so it must already be set; a null
        /// sequence makes the foreach throw.
        /// </summary>
        private static void CreateNonVirtualizedItemsBasedOn(ListBox listBox, DataTemplate itemTemplate, IEnumerable itemSource)
        {
            foreach (var item in itemSource)
            {
                var listBoxItem = new ListBoxItem();
                listBoxItem.Content = itemTemplate.LoadContent();
                listBoxItem.DataContext = item;

                listBox.Items.Add(listBoxItem);

            }
        }
    }
}
