/*
 * Defines an attached StateName property that lets a binding drive VisualStateManager. Setting it
 * on a Control moves that control to the named visual state, with transitions. A null or empty
 * name is ignored, and so is any change made in the designer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using GalaSoft.MvvmLight.Command;
using TaldeNex.Neurons.Framework.Helpers;
using TaldeNex.Neurons.ServerModel;
using System.ServiceModel.Syndication;
using System.Net.NetworkInformation;

namespace TaldeNex.Neurons.Framework
{
    public static class VSM
    {

        // Using a DependencyProperty as the backing store for StateName.  This enables animation, styling, binding, etc...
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
        /// This callback runs only when the value actually changes, so setting the same state name
        /// again does not call GoToState a second time.
        /// </summary>
        private static void OnStateNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Control control = d as Control;
            string newState = (string)e.NewValue;
            if (control != null && !String.IsNullOrEmpty(newState))
            {
                if (!DesignerProperties.IsInDesignTool)
                {
                    // The result of GoToState is thrown away, so a name with no matching state
                    // does nothing.
                    VisualStateManager.GoToState(control, newState, true);
                }
            }
        }

    }
}
