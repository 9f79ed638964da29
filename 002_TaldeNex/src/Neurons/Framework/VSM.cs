/*
 * Attached property that lets a binding drive a control's visual state: setting StateName on a
 * Control moves it to that VisualStateManager state, with transitions.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace TaldeNex.Neurons.Framework
{
    public static class VSM
    {
        public static readonly DependencyProperty StateNameProperty =
            DependencyProperty.RegisterAttached("StateName", typeof(string), typeof(VSM), new PropertyMetadata(OnStateNameChanged));

        public static void SetStateName(Control o, string value)
        {
            o.SetValue(StateNameProperty, value);
        }

        public static string GetStateName(Control o)
        {
            return (string)o.GetValue(StateNameProperty);
        }

        /// <summary>
        /// Skips targets that aren't Controls, null or empty names, and the design tool, so
        /// designers don't run state changes. Dependency property callbacks fire only when the
        /// value changes, so setting the same name twice doesn't re-enter the state.
        /// </summary>
        private static void OnStateNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = d as Control;
            var stateName = (string)e.NewValue;

            if (ctrl != null && !string.IsNullOrEmpty(stateName))
            {
                if (!DesignerProperties.IsInDesignTool)
                {
                    VisualStateManager.GoToState(ctrl, stateName, true);
                }
            }
        }
    }
}
