/*
 * Defines a grid view column whose Width is pinned to its FixedWidth value. A coercion callback
 * replaces any requested width with FixedWidth, and changing FixedWidth forces Width to be coerced
 * again.
 */
using System.Windows;
using System.Windows.Controls;

namespace SelneNia
{
    public class FixedWidthColumn : GridViewColumn
    {
        // Keep the width to be fixed.
        public static readonly DependencyProperty FixedWidthProperty;
        #region Property definition
        static FixedWidthColumn()
        {
            // The default of NaN means an unset column coerces Width to NaN, which WPF grid view
            // columns treat as auto-size.
            FixedWidthProperty = DependencyProperty.Register("FixedWidth",typeof(double),typeof(FixedWidthColumn),new FrameworkPropertyMetadata(double.NaN, new PropertyChangedCallback(OnFixedWidthChanged)));
            // Override the default coercion callback for the Width to always return fixed width.
            WidthProperty.OverrideMetadata(typeof(FixedWidthColumn), new FrameworkPropertyMetadata(null, new CoerceValueCallback(OnCoerceWidth)));
        }
        #endregion
        #region Callbacks
        // Return fixed width.
        private static object OnCoerceWidth(DependencyObject o, object baseValue)
        {
            FixedWidthColumn column = o as FixedWidthColumn;
            if (column != null) {
                return column.FixedWidth;
            }

            // Fallback for objects that are not a FixedWidthColumn, since the override is
            // registered only for this type.
            return 0.0;
        }
        #endregion
        #region Properties
        /// <summary>
        /// CLR wrapper over the dependency property, so XAML and code set the same value the
        /// coercion reads.
        /// </summary>
        public double FixedWidth
        {
            get { return (double)GetValue(FixedWidthProperty); }
            set { SetValue(FixedWidthProperty, value); }
        }
        #endregion
        #region Methods
        // Re-apply the fixed width whenever 'FixedWidth' changes.
        private static void OnFixedWidthChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            FixedWidthColumn column = o as FixedWidthColumn;
            if (column != null) {
                // Without this call, Width would keep its previously coerced value until something
                // set Width itself.
                column.CoerceValue(FixedWidthColumn.WidthProperty);
            }
        }
        #endregion
    }
}
