/*
 * ComboBox whose drop-down list scrolls by pixels instead of by whole items: after the template is
 * applied, the popup content is searched for the first ScrollViewer and its CanContentScroll is
 * switched off.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Media;

namespace MelsaLix
{
    /// <summary>
    /// ====================================== SmoothScrollComboBox =======================================================
    /// Combobox bei zu vielen Daten klappt diese nicht nach oben, sondern ganz nach unten
    /// Somit muss das CanContentScroll immer auf False gesetzt werden
    /// ===================================================================================================================
    /// XMLNS - Deklaration:
    ///             xmlns:Local="clr-namespace:MelsaLix;assembly=MelsaLix"
    /// Einbindung
    ///             <Local:SmoothScrollComboBox Name="CBTest" Width="213"/>
    /// </summary>
    public class SmoothScrollComboBox : ComboBox
    {
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // PART_Popup is the drop-down popup of the ComboBox template; a template without it,
            // or without a ScrollViewer inside, leaves scrolling unchanged.
            var popup = GetTemplateChild("PART_Popup") as Popup;

            if (popup != null)
            {
                var scrollViewer = GetVisualChild<ScrollViewer>(popup.Child);
                if (scrollViewer != null)
                {
                    scrollViewer.CanContentScroll = false;
                }
            }

        }

        /// <summary>
        /// Depth-first search returning the first descendant of type T, checking each child and
        /// then its subtree before the next sibling; null when none is found.
        /// </summary>
        public static T GetVisualChild<T>(DependencyObject referenceVisual) where T : DependencyObject
        {
            DependencyObject childVisual = null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(referenceVisual); i++)
            {
                childVisual = VisualTreeHelper.GetChild(referenceVisual, i);
               
                if (childVisual != null && childVisual is T)
                {
                    break;
                }
                
                childVisual = GetVisualChild<T>(childVisual);
                 
                if (childVisual != null && childVisual is T)
                {
                    break;
                }
            }
            return childVisual as T;
        }
    }
}
