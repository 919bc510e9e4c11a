/*
 * Shows a list shortened to its first DefaultVisibleItemsCount entries, plus a toggle button that
 * is visible only when there are more entries than that count. OnApplyTemplate stores the template
 * parts PART_ItemsControl and PART_ShowMoreButton. UpdateItemsControl then sets the button's
 * visibility and the items control's ItemsSource. Changes to Items or ShowAllItemsByDefault rerun
 * the same update, but only after the template has been applied, because before that the part
 * fields are still null. DefaultVisibleItemsCount has no change callback, so a new count is used
 * only on the next update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CalsaTo.Integrations.Mvvm.Controls
{
    /// <summary>
    /// This component shortens the list by the number defined via DefaultVisibleItemsCount.
    /// </summary>
    [TemplatePart(Name = "PART_ItemsControl", Type = typeof(ItemsControl))]
    [TemplatePart(Name = "PART_ShowMoreButton", Type = typeof(ToggleButton))]
    public class ShortedListControl : ContentControl
    {
        /// <summary>
        /// Template parts, null until OnApplyTemplate runs; the property callbacks take a null
        /// _itemsControl to mean there is nothing to update yet.
        /// </summary>
        private ItemsControl _itemsControl;
        private ToggleButton _showMoreButton;

        /// <summary>
        /// The Items property
        /// </summary>
        public static readonly DependencyProperty ItemsProperty =
            DependencyProperty.Register(nameof(Items),
                typeof(object),
                typeof(ShortedListControl),
                new FrameworkPropertyMetadata(ItemsPropertyChangedCallback));

        /// <summary>
        /// The ShowMoreToggleButtonProperty property of the show more button
        /// </summary>
        public static readonly DependencyProperty ShowMoreToggleButtonStyleProperty =
            DependencyProperty.Register(nameof(ShowMoreToggleButtonStyle),
                typeof(Style),
                typeof(ShortedListControl),
                new PropertyMetadata(default(Style)));

        /// <summary>
        /// The ItemTemplate
        /// </summary>
        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register(nameof(ItemTemplate),
                typeof(DataTemplate),
                typeof(ShortedListControl),
                new PropertyMetadata(default(DataTemplate)));

        /// <summary>
        /// The number of visible items when showAllItemsByDefault is false
        /// </summary>
        public static readonly DependencyProperty DefaultVisibleItemsCountProperty =
            DependencyProperty.Register(nameof(DefaultVisibleItemsCount),
                typeof(int),
                typeof(ShortedListControl),
                new PropertyMetadata(0));


        /// <summary>
        /// Flag to determine wether all items should be shown.
        /// </summary>
        public static readonly DependencyProperty ShowAllItemsByDefaultProperty =
            DependencyProperty.Register(nameof(ShowAllItemsByDefault),
                typeof(bool),
                typeof(ShortedListControl),
                new PropertyMetadata(false, ShowAllItemsByDefaultPropertyCallback));

        /// <summary>
        /// Points the default style key at this type, so its template is looked up under
        /// ShortedListControl.
        /// </summary>
        static ShortedListControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ShortedListControl) , new FrameworkPropertyMetadata(typeof(ShortedListControl)));
        }

        /// <summary>
        /// Show more button style.
        /// </summary>
        public Style ShowMoreToggleButtonStyle
        {
            get { return ((Style)GetValue(ShowMoreToggleButtonStyleProperty)); }
            set { SetValue(ShowMoreToggleButtonStyleProperty, value); }
        }

        /// <summary>
        /// The template of the items shown
        /// </summary>
        public DataTemplate ItemTemplate
        {
            get { return ((DataTemplate)GetValue(ItemTemplateProperty)); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>
        /// The default amount of items shown.  Used in conjunction with the ShowAllItemsByDefault flag.
        /// </summary>
        public int DefaultVisibleItemsCount
        {
            get { return ((int)GetValue(DefaultVisibleItemsCountProperty)); }
            set { SetValue(DefaultVisibleItemsCountProperty, value); }
        }

        /// <summary>
        /// When true, the whole list of items is shown from the beginning. Avoids the "show more" clicking.
        /// </summary>
        public bool ShowAllItemsByDefault
        {
            get { return ( bool) GetValue(ShowAllItemsByDefaultProperty); }
            set { SetValue(ShowAllItemsByDefaultProperty, value); }
        }

        /// <summary>
        /// Typed as object, but only a value that is an IEnumerable&lt;object&gt; gets shown.
        /// Anything else, such as a list of value types, is treated as no items.
        /// </summary>
        public object Items
        {
            get { return GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // These are direct casts: a part of another type throws InvalidCastException, and a
            // missing part gives null.
            _itemsControl = (ItemsControl)GetTemplateChild("PART_ItemsControl");
            _showMoreButton = (ToggleButton)GetTemplateChild("PART_ShowMoreButton");

            var enumerable = Items as IEnumerable<object>;
            // Applies the current values once the parts exist, which covers Items set before the
            // template was applied.
            UpdateItemsControl(_itemsControl, _showMoreButton, enumerable, DefaultVisibleItemsCount, ShowAllItemsByDefault);
        }

        /// <summary>
        /// Shared by OnApplyTemplate and both property callbacks, so every path sets the button's
        /// visibility and the items source the same way.
        /// </summary>
        private static void UpdateItemsControl(
            ItemsControl itemsControl,
            ToggleButton showMoreToggleButton,
            IEnumerable<object> items,
            int defaultVisibleItemsCount,
            bool showAllItemsByDefault)
        {
            // With no usable items, the button is hidden and whatever the items control showed
            // before is cleared.
            if (items == null)
            {
                showMoreToggleButton.Visibility = Visibility.Collapsed;
                itemsControl.ItemsSource = null;
                return;
            }

            // Count() walks the whole sequence. With 5 items and a count of 3 the button is
            // visible; with 3 items it is collapsed.
            if (items.Count() <= defaultVisibleItemsCount)
            {
                showMoreToggleButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                showMoreToggleButton.Visibility = Visibility.Visible;
            }

            // What is shown depends on ShowAllItemsByDefault, separately from the button's
            // visibility: for 5 items and a count of 3, true shows all 5 and false shows the first
            // 3.
            if (showAllItemsByDefault)
            {
                itemsControl.ItemsSource = items;
            }
            else
            {
                // Take is lazy, so the items control itself enumerates the first entries of the
                // sequence. A count of 0 or less shows nothing.
                itemsControl.ItemsSource = items.Take(defaultVisibleItemsCount);
            }
        }

        /// <summary>
        /// Runs on every Items change and reads the new value back from the property.
        /// </summary>
        private static void ItemsPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var list = d as ShortedListControl;
            if (list == null)
            {
                return;
            }
            // Before the template is applied there is nothing to update; OnApplyTemplate does it
            // later.
            if (list._itemsControl == null)
            {
                return;
            }
            var itemsAsCollection = list.Items as IEnumerable<object>;
            UpdateItemsControl(list._itemsControl, list._showMoreButton, itemsAsCollection, list.DefaultVisibleItemsCount, list.ShowAllItemsByDefault);
        }

        /// <summary>
        /// Switching ShowAllItemsByDefault rebuilds the items source from the full Items sequence
        /// with the current count.
        /// </summary>
        private static void ShowAllItemsByDefaultPropertyCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var list = d as ShortedListControl;
            if (list == null)
            {
                return;
            }
            if (list._itemsControl == null)
            {
                return;
            }
            var itemsAsCollection = list.Items as IEnumerable<object>;
            UpdateItemsControl(list._itemsControl, list._showMoreButton, itemsAsCollection, list.DefaultVisibleItemsCount, list.ShowAllItemsByDefault);
        }
    }
}
