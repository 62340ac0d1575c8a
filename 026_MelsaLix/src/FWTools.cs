/*
 * Static helpers that connect WPF and third-party input controls to properties of a source object
 * through bindings made in code, and remove those bindings again. Most Bind methods build a
 * Binding on the named source property, set mode and update trigger, attach an optional converter
 * and validation rule, then call SetBinding on the control's value property; the matching Remove
 * method clears that same property. Further helpers find DataGrid rows and cells, color controls
 * to flag errors, drive a status bar with a restartable timer and measure text.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace MelsaLix
{
    public static class FWTools
    {
        /// <summary>
        /// OneWay binding: the source property alone decides IsEnabled and the control never writes
        /// back.
        /// </summary>
        public static void BindControlIsEnabled(Control C, object SourceObj, string SourcePropertyName)
        {
            // A new Binding is created on each call, and because Source is set, the path resolves
            // against SourceObj rather than the DataContext.
            Binding nb = new Binding(SourcePropertyName);
            nb.Mode = BindingMode.OneWay;
            nb.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            nb.Source = SourceObj;
            C.SetBinding(Control.IsEnabledProperty, nb);
        }
        /// <summary>
        /// ClearBinding removes the binding and its value, so IsEnabled falls back to its default
        /// or to another value source.
        /// </summary>
        public static void Remove_ControlIsEnabledBinding(Control C)
        {
            BindingOperations.ClearBinding(C, Control.IsEnabledProperty);
        }

        /// <summary>
        /// Binds TextBox.Text TwoWay to the named source property; SetBinding replaces any binding
        /// already on Text, so a second call leaves only the second binding.
        /// </summary>
        public static void BindTextBox(TextBox TB, object SourceObj, string SourcePropertyName, IValueConverter Converter = null, ValidationRule VR = null)
        {
            Binding nb = new Binding(SourcePropertyName);
            nb.Mode = BindingMode.TwoWay;
            // PropertyChanged pushes every keystroke to the source at once instead of on lost
            // focus, so validation runs while the user types.
            nb.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            nb.Source = SourceObj;
            // A null converter leaves values unconverted.
            nb.Converter = Converter;
            // The rule is added only when one is given, so no null entry is put into
            // ValidationRules.
            if (VR != null) 
                nb.ValidationRules.Add(VR);
            TB.SetBinding(TextBox.TextProperty, nb);        
        }
        /// <summary>
        /// After clearing, Text falls back to its default, an empty string, unless another value
        /// source applies.
        /// </summary>
        public static void Remove_TextBoxBinding(TextBox TB)
        {
            BindingOperations.ClearBinding(TB, TextBox.TextProperty);
        }

        /// <summary>
        /// Binds IsChecked TwoWay with immediate updates; this overload takes no converter and no
        /// rule.
        /// </summary>
        public static void BindCheckBox(CheckBox CB, object SourceObj, string SourcePropertyName)
        {
            Binding nb = new Binding(SourcePropertyName);
            nb.Mode = BindingMode.TwoWay;
            nb.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            nb.Source = SourceObj;
            CB.SetBinding(CheckBox.IsCheckedProperty, nb);
        }
        public static void Remove_CheckBoxBinding(CheckBox CB)
        {
            BindingOperations.ClearBinding(CB, CheckBox.IsCheckedProperty);
        }

        /// <summary>
        /// Same setup as BindTextBox, targeting the Value property of the Syncfusion UpDown.
        /// </summary>
        public static void BindUpDown(Syncfusion.Windows.Shared.UpDown UD, object SourceObj, string SourcePropertyName, IValueConverter Converter = null, ValidationRule VR = null)
        {
            Binding nb = new Binding(SourcePropertyName);
            nb.Mode = BindingMode.TwoWay;
            nb.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            nb.Source = SourceObj;
            nb.Converter = Converter;
            if (VR != null)
                nb.ValidationRules.Add(VR);
            UD.SetBinding(Syncfusion.Windows.Shared.UpDown.ValueProperty, nb);
        }
        public static void Remove_UpDownBinding(Syncfusion.Windows.Shared.UpDown UD)
        {
            BindingOperations.ClearBinding(UD, Syncfusion.Windows.Shared.UpDown.ValueProperty);
        }
        /// <summary>
        /// Overload for the SW_WPF_Controls UpDown; the binding is built the same way on its Value
        /// property.
        /// </summary>
        public static void BindUpDown(SW_WPF_Controls.UpDown UD, object SourceObj, string SourcePropertyName, IValueConverter Converter = null, ValidationRule VR = null)
        {
            Binding nb = new Binding(SourcePropertyName);
            nb.Mode = BindingMode.TwoWay;
            nb.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            nb.Source = SourceObj;
            nb.Converter = Converter;
            if (VR != null)
                nb.ValidationRules.Add(VR);
            UD.SetBinding(SW_WPF_Controls.UpDown.ValueProperty, nb);
        }
        public static void Remove_UpDownBinding(SW_WPF_Controls.UpDown UD)
        {
            BindingOperations.ClearBinding(UD, SW_WPF_Controls.UpDown.ValueProperty);
        }

        /// <summary>
        /// Binds the control's Value property, not its Text, with the same two-way immediate setup.
        /// </summary>
        public static void BindIntegerTextBox(Syncfusion.Windows.Shared.IntegerTextBox ITB, object SourceObj, string SourcePropertyName, IValueConverter Converter = null, ValidationRule VR = null)
        {
            Binding nb = new Binding(SourcePropertyName);
            nb.Mode = BindingMode.TwoWay;
            nb.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            nb.Source = SourceObj;
            nb.Converter = Converter;
            if (VR != null)
                nb.ValidationRules.Add(VR);
            ITB.SetBinding(Syncfusion.Windows.Shared.IntegerTextBox.ValueProperty, nb);
        }
        public static void Remove_IntegerTextBoxBinding(Syncfusion.Windows.Shared.IntegerTextBox IT)
        {
            BindingOperations.ClearBinding(IT, Syncfusion.Windows.Shared.IntegerTextBox.ValueProperty);
        }

        /// <summary>
        /// Two-way binding on the DoubleTextBox Value property, built like the other editors.
        /// </summary>
        public static void BindDoubleTextBox(Syncfusion.Windows.Shared.DoubleTextBox DTB, object SourceObj, string SourcePropertyName, IValueConverter Converter = null, ValidationRule VR = null)
        {
            Binding nb = new Binding(SourcePropertyName);
            nb.Mode = BindingMode.TwoWay;
            nb.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            nb.Source = SourceObj;
            nb.Converter = Converter;
            if (VR != null)
                nb.ValidationRules.Add(VR);
            DTB.SetBinding(Syncfusion.Windows.Shared.DoubleTextBox.ValueProperty, nb);
        }
        public static void Remove_DoubleTextBoxBinding(Syncfusion.Windows.Shared.DoubleTextBox DT)
        {
            BindingOperations.ClearBinding(DT, Syncfusion.Windows.Shared.DoubleTextBox.ValueProperty);
        }

        /// <summary>
        /// Targets DateTimeProperty, the value property of this editor, rather than a property
        /// named Value.
        /// </summary>
        public static void BindDateTimeEdit(Syncfusion.Windows.Shared.DateTimeEdit DTE, object SourceObj, string SourcePropertyName, IValueConverter Converter = null, ValidationRule VR = null)
        {
            Binding nb = new Binding(SourcePropertyName);
            nb.Mode = BindingMode.TwoWay;
            nb.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            nb.Source = SourceObj;
            nb.Converter = Converter;
            if (VR != null)
                nb.ValidationRules.Add(VR);
            DTE.SetBinding(Syncfusion.Windows.Shared.DateTimeEdit.DateTimeProperty, nb);
        }
        public static void Remove_DateTimeEditBinding(Syncfusion.Windows.Shared.DateTimeEdit DT)
        {
            BindingOperations.ClearBinding(DT, Syncfusion.Windows.Shared.DateTimeEdit.DateTimeProperty);
        }

        /// <summary>
        /// Binds the Xceed DateTimeUpDown Value property two-way with immediate updates.
        /// </summary>
        public static void BindDateTimeUpDown(Xceed.Wpf.Toolkit.DateTimeUpDown DT, object SourceObj, string SourcePropertyName, IValueConverter Converter = null, ValidationRule VR = null)
        {
            Binding nb = new Binding(SourcePropertyName);
            nb.Mode = BindingMode.TwoWay;
            nb.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            nb.Source = SourceObj;
            nb.Converter = Converter;
            if (VR != null) 
                nb.ValidationRules.Add(VR);
            DT.SetBinding(Xceed.Wpf.Toolkit.DateTimeUpDown.ValueProperty, nb);
        }
        public static void Remove_DateTimeUpDownBinding(Xceed.Wpf.Toolkit.DateTimeUpDown DT)
        {
            try
            {
                BindingOperations.ClearBinding(DT, Xceed.Wpf.Toolkit.DateTimeUpDown.ValueProperty);
            }
            catch (NullReferenceException)     // die Bindung ist noch nicht existent und kann dadurch nicht entfernt werden 
            {
            }
        }

        /// <summary>
        /// Binds SelectedValue, which the ComboBox reads from the selected item through
        /// SelectedValuePath; for example with path Id, selecting an item whose Id is 7 writes 7 to
        /// the source property, and setting the source to 7 selects that item.
        /// </summary>
        public static void BindComboBox(ComboBox CB, object SourceObj, string SourcePropertyName, string SelectedValuePropertyName, IValueConverter Converter = null, ValidationRule VR = null)
        {
            Binding nb = new Binding(SourcePropertyName);
            nb.Mode = BindingMode.TwoWay;
            nb.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            nb.Source = SourceObj;
            nb.Converter = Converter;
            // These two flags make the binding raise the SourceUpdated and TargetUpdated routed
            // events on the ComboBox after each transfer.
            nb.NotifyOnSourceUpdated = true;
            nb.NotifyOnTargetUpdated = true;
            if (VR != null)
                nb.ValidationRules.Add(VR);
            // SelectedValuePath is set on the control itself and stays set after
            // Remove_ComboxSelectedValueBinding, which clears only the binding.
            CB.SelectedValuePath = SelectedValuePropertyName;
            CB.SetBinding(ComboBox.SelectedValueProperty, nb);
        }
        public static void Remove_ComboxSelectedValueBinding(ComboBox CB)
        {
             BindingOperations.ClearBinding(CB, ComboBox.SelectedValueProperty);
        }
        /// <summary>
        /// Binds SelectedItem, so the whole item object, not one of its properties, goes to the
        /// source; no converter is applied.
        /// </summary>
        public static void BindComboBox(ComboBox CB, object SourceObj, string SourcePropertyName, ValidationRule VR = null)
        {
            Binding nb = new Binding(SourcePropertyName);
            nb.Mode = BindingMode.TwoWay;
            nb.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            nb.Source = SourceObj;
            if (VR != null)
                nb.ValidationRules.Add(VR);
            CB.SetBinding(ComboBox.SelectedItemProperty, nb);
        }
        public static void Remove_ComboxSelectedItemBinding(ComboBox CB)
        {
            BindingOperations.ClearBinding(CB, ComboBox.SelectedItemProperty);
        }

        /// <summary>
        /// ListBox counterpart of the SelectedValue ComboBox overload; Converter and VR have no
        /// defaults here but may be passed as null.
        /// </summary>
        public static void BindListBox(ListBox LB, object SourceObj, string SourcePropertyName, string SelectedValuePropertyName, IValueConverter Converter, ValidationRule VR)
        {
            Binding nb = new Binding(SourcePropertyName);
            nb.Mode = BindingMode.TwoWay;
            nb.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            nb.Source = SourceObj;
            nb.Converter = Converter;
            nb.NotifyOnSourceUpdated = true;
            nb.NotifyOnTargetUpdated = true;
            if (VR != null)
                nb.ValidationRules.Add(VR);
            LB.SelectedValuePath = SelectedValuePropertyName;
            LB.SetBinding(ListBox.SelectedValueProperty, nb);
        }
        public static void Remove_ListBoxSelectedValueBinding(ListBox LB)
        {
            BindingOperations.ClearBinding(LB, ListBox.SelectedValueProperty);
        }
        /// <summary>
        /// Binds the selected item object itself two-way, without converter.
        /// </summary>
        public static void BindListBox(ListBox LB, object SourceObj, string SourcePropertyName, ValidationRule VR)
        {
            Binding nb = new Binding(SourcePropertyName);
            nb.Mode = BindingMode.TwoWay;
            nb.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            nb.Source = SourceObj;
            if (VR != null) nb.ValidationRules.Add(VR);
            LB.SetBinding(ListBox.SelectedItemProperty, nb);
        }
        public static void Remove_ListboxSelectedItemBinding(ListBox LB)
        {
            BindingOperations.ClearBinding(LB, ListBox.SelectedItemProperty);
        }

        /// <summary>
        /// Mode and update trigger are left to the defaults of the target property.
        /// </summary>
        public static void BindLabel(System.Windows.Controls.Label L, object SourceObj, string SourcePropertyName)
        {
            Binding nb = new Binding(SourcePropertyName);
            nb.Source = SourceObj;
            L.SetBinding(Label.ContentProperty, nb);
        }
        public static void BindTextBlock(TextBlock TB, object SourceObj, string SourcePropertyName)
        {
            Binding nb = new Binding(SourcePropertyName);
            nb.Source = SourceObj;
            TB.SetBinding(TextBlock.TextProperty, nb);
        }

        /// <summary>
        /// TwoWay on SelectedIndex; the converter maps between the source value and the zero-based
        /// tab index and may be null.
        /// </summary>
        public static void BindTabControlSelectedIndex(TabControl TC, object SourceObj, string SourcePropertyName, IValueConverter Converter)
        {
            Binding nb = new Binding(SourcePropertyName);
            nb.Source = SourceObj;
            nb.Mode = BindingMode.TwoWay;
            nb.Converter = Converter;
            TC.SetBinding(TabControl.SelectedIndexProperty, nb);
        }

        /// <summary>
        /// Checks every column against every item and returns true if any cell whose content
        /// element is a TextBox has a binding error on Text; other element types and null elements
        /// are skipped, and the scan goes on after the first hit.
        /// </summary>
        public static bool DataGridHasErrors(System.Windows.Controls.DataGrid DG)
        {
            bool R = false;
            foreach (System.Windows.Controls.DataGridColumn C in DG.Columns)
            {
                foreach (Object O in DG.Items)
                {
                        // GetCellContent yields the element the cell currently shows, so a cell
                        // only counts here while it displays a TextBox.
                        System.Windows.FrameworkElement E = C.GetCellContent(O);
                        if (E is TextBox)
                        {
                            TextBox TB = E as TextBox;
                            System.Windows.Data.BindingExpression BE = TB.GetBindingExpression(TextBox.TextProperty);
                            if (BE.HasError)
                                R = true;
                        }         
                }
            }
            return R;
        }

        /// <summary>
        /// Walks the logical tree via Parent, not the visual tree. Returns the Window that is the
        /// Parent of E or of the nearest ancestor of E. Returns null when the chain ends first.
        /// </summary>
        public static System.Windows.Window FindWindow(System.Windows.FrameworkElement E)
        {
            if (E == null)
                return null;
            // E is never null inside the loop: a parent that is not a FrameworkElement ends the
            // walk with null.
            while (!(E.Parent is System.Windows.Window))
            {
                E = E.Parent as System.Windows.FrameworkElement;
                if (E == null)
                    return null;
            }
            return E.Parent as System.Windows.Window;
        }

        /// <summary>
        /// Defaults used here: white background and no tooltip when HasError is false.
        /// </summary>
        public static void ShowDGCellInErrorStyle(System.Windows.Controls.DataGrid DG, int ColNr, int RowNr, bool HasError, System.Windows.Media.Color ErrorColor, string ErrorToolTip)
            => ShowDGCellInErrorStyle(DG, ColNr, RowNr, HasError, ErrorColor, ErrorToolTip, System.Windows.Media.Colors.White, null);
        public static void ShowDGCellInErrorStyle(System.Windows.Controls.DataGrid DG, int ColNr, int RowNr, bool HasError, System.Windows.Media.Color ErrorColor, string ErrorToolTip, System.Windows.Media.Color NormalColor, string NormalToolTip)
        {
            // If the cell cannot be found or generated, the call does nothing.
            System.Windows.Controls.DataGridCell C = GetDataGridCell(DG, ColNr, RowNr);
            if (C != null)
                ShowControlInErrorStyle(C, HasError, ErrorColor, ErrorToolTip, NormalColor, NormalToolTip);
        }
        public static void ShowControlInErrorStyle(System.Windows.Controls.Control CL, bool HasError, System.Windows.Media.Color ErrorColor, string ErrorToolTip)
            => ShowControlInErrorStyle(CL, HasError, ErrorColor, ErrorToolTip, System.Windows.Media.Colors.White);
        /// <summary>
        /// Both branches set tooltip, background and a black foreground, so a call with HasError
        /// false undoes an earlier error style, provided NormalColor matches the control's usual
        /// background.
        /// </summary>
        public static void ShowControlInErrorStyle(System.Windows.Controls.Control CL, bool HasError, System.Windows.Media.Color ErrorColor, string ErrorToolTip, System.Windows.Media.Color NormalColor, string NormalToolTip = null)
        {
            if (HasError)
            {
                CL.ToolTip = ErrorToolTip;
                CL.Background = new System.Windows.Media.SolidColorBrush(ErrorColor);
                // Syncfusion editors and UpDown use FocusedBackground while focused, so it gets
                // the same color and the state stays visible with focus.
                if (CL is Syncfusion.Windows.Shared.EditorBase)
                    (CL as Syncfusion.Windows.Shared.EditorBase).FocusedBackground = new System.Windows.Media.SolidColorBrush(ErrorColor);
                else if (CL is Syncfusion.Windows.Shared.UpDown)
                    (CL as Syncfusion.Windows.Shared.UpDown).FocusedBackground = new System.Windows.Media.SolidColorBrush(ErrorColor);
                CL.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
            }
            else
            {
                CL.ToolTip = NormalToolTip;
                CL.Background = new System.Windows.Media.SolidColorBrush(NormalColor);
                if (CL is Syncfusion.Windows.Shared.EditorBase)
                    (CL as Syncfusion.Windows.Shared.EditorBase).FocusedBackground = new System.Windows.Media.SolidColorBrush(NormalColor);
                else if (CL is Syncfusion.Windows.Shared.UpDown)
                    (CL as Syncfusion.Windows.Shared.UpDown).FocusedBackground = new System.Windows.Media.SolidColorBrush(NormalColor);
                CL.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
            }
        }

        /// <summary>
        /// Depth-first search: each child is checked, then its own subtree, before the next
        /// sibling; the first Visual of type T is returned, or null if none exists.
        /// </summary>
        public static T GetVisualChild<T>(System.Windows.Media.Visual parent) where T : System.Windows.Media.Visual
        {
            T child = default(T);

            int numVisuals = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                System.Windows.Media.Visual v = (System.Windows.Media.Visual)System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }
        
        /// <summary>
        /// Returns the generated cell at zero-based column and row indices, or null when the row,
        /// its cells presenter or the cell cannot be obtained; may scroll the grid as a side
        /// effect.
        /// </summary>
        public static System.Windows.Controls.DataGridCell GetDataGridCell(System.Windows.Controls.DataGrid DG, int column, int row)
        {
            System.Windows.Controls.DataGridRow rowContainer = GetDataGridRow(DG, row);

            if (rowContainer != null)
            {
                // Cells are generated by the DataGridCellsPresenter inside the row's template, so
                // it is found by searching the row's visual tree.
                System.Windows.Controls.Primitives.DataGridCellsPresenter presenter = GetVisualChild<System.Windows.Controls.Primitives.DataGridCellsPresenter>(rowContainer);
                if (presenter == null)
                    return null;
                // try to get the cell but it may possibly be virtualized
                System.Windows.Controls.DataGridCell cell = (System.Windows.Controls.DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                if (cell == null)
                {
                    // now try to bring into view and retreive the cell
                    DG.ScrollIntoView(rowContainer, DG.Columns[column]);
                    cell = (System.Windows.Controls.DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                }
                // Only one scroll attempt is made; the second lookup's result is returned as is,
                // possibly null.
                return cell;
            }
            return null;
        }
    
        /// <summary>
        /// Gets the row container at a zero-based item index; index must be valid in DG.Items
        /// because the fallback reads DG.Items[index].
        /// </summary>
        public static System.Windows.Controls.DataGridRow GetDataGridRow(System.Windows.Controls.DataGrid DG, int index)
        {
            System.Windows.Controls.DataGridRow row = (System.Windows.Controls.DataGridRow)DG.ItemContainerGenerator.ContainerFromIndex(index);
            if (row == null)
            {
                // may be virtualized, bring into view and try again
                DG.ScrollIntoView(DG.Items[index]);
                row = (System.Windows.Controls.DataGridRow)DG.ItemContainerGenerator.ContainerFromIndex(index);
            }
            return row;
        }
        /// <summary>
        /// Shows Text in the status bar, colors text block and bar by Mode, and restarts Timer;
        /// Interval is in milliseconds, and what happens on Tick is up to the timer's handler.
        /// </summary>
        public static void ShowStatusText(System.Windows.Controls.Primitives.StatusBar SB, TextBlock TB, System.Windows.Threading.DispatcherTimer Timer, string Text, int Interval, TalriTra.AnzeigeMode Mode)
        {
            TB.Text = Text;
            // Beige also covers any Mode the switch does not handle.
            System.Windows.Media.Brush B = System.Windows.Media.Brushes.Beige;
            switch (Mode)
            {
                case TalriTra.AnzeigeMode.ERROR:
                    {
                        B = System.Windows.Media.Brushes.Red;
                        break;
                    }
                case TalriTra.AnzeigeMode.INFO:
                    {
                        B = System.Windows.Media.Brushes.Beige;
                        break;
                    }
                case TalriTra.AnzeigeMode.OK:
                    {
                        B = System.Windows.Media.Brushes.Lime;
                        break;
                    }
            }
            TB.Background = B;
            SB.Background = B;
            // TimeSpan arguments are days, hours, minutes, seconds, milliseconds: Interval 3000
            // gives 3 seconds.
            Timer.Interval = new TimeSpan(0, 0, 0, 0, Interval);
            // Stop before Start resets the countdown, so a new message gets the full interval even
            // when the timer was already running.
            Timer.Stop();
            Timer.Start();
        }

        /// <summary>
        /// Restores the same Beige used for INFO and empties the text; the timer is not touched.
        /// </summary>
        public static void ClearStatusText(System.Windows.Controls.Primitives.StatusBar SB, TextBlock TB)
        {
            TB.Text = string.Empty;
            TB.Background = System.Windows.Media.Brushes.Beige;
            SB.Background = TB.Background;
        }

        /// <summary>
        /// Rechnet die Länge eines definierten Textes in WPF DIP-Units
        /// Unter Windows gilt: 1 DIP = 1/96 Zoll
        /// </summary>
        /// <param name="Text">Der Text, von der man die Länge wissen will</param>
        /// <param name="Ffamily">FontFamilie</param>
        /// <param name="Fstyle">Fontstyle</param>
        /// <param name="Fweight">FontWeight</param>
        /// <param name="Fstretch">FontStretch</param>
        /// <param name="Fsize">Fontgröße</param>
        public static System.Windows.Size GetTextSizeInPixel(string Text, System.Windows.Media.FontFamily Ffamily, System.Windows.FontStyle Fstyle, System.Windows.FontWeight Fweight, System.Windows.FontStretch Fstretch, double Fsize)
        {
            // Uses the current UI culture, left-to-right flow and a typeface built from the four
            // font parts; Fsize is in DIPs as well, so 12 equals 9 points (12/96 inch).
            System.Windows.Media.FormattedText FT = new System.Windows.Media.FormattedText(Text, System.Threading.Thread.CurrentThread.CurrentUICulture, System.Windows.FlowDirection.LeftToRight, new System.Windows.Media.Typeface(Ffamily, Fstyle, Fweight, Fstretch), Fsize, System.Windows.Media.Brushes.Black);
            return new System.Windows.Size(FT.Width, FT.Height);
        }
    }
}
