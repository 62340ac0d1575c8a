/*
 * Shows a modal dialog that asks for one line of text under a title and label chosen by the
 * caller. ShowModal fills the text box, shows the window, and copies the edited text back through
 * the ref argument only when the dialog ends with DialogResult true, which the CloseWithOK handler
 * sets. That command is enabled only while the text is not blank. GARBEBEXKey only returns a fixed
 * string from ToString.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Texteingabe
{
    public partial class TextInput : Window
    {
        // Creating a custom RoutedCommand
        public static RoutedCommand CloseWithOK = new RoutedCommand();

        public TextInput()
        {
            InitializeComponent();
        }
        public TextInput(Window Owner, string Title, string LabelText)
            : this()
        {
            this.Owner = Owner;
            this.Title = Title;
            lTextLabel.Content = LabelText;

        }

        /// <summary>
        /// Zeigt das Eingabe Fenster an, modal
        /// </summary>
        public bool ShowModal(string Title, string LabelText, ref string Text)
        {
            this.Title = Title;
            lTextLabel.Content = LabelText;
            tbText.Text = Text;
            var result=this.ShowDialog();
            // On cancel or close the ref argument keeps its original value, so a false return
            // leaves the caller's text untouched.
            if ((result != null)&&(result == true))
            {
                Text = tbText.Text;
                return true;
            }
            else
            {
                return false;
            }

        }
        public bool ShowModal(ref string Text)
        {
            tbText.Text = Text;
            var result = this.ShowDialog();
            if ((result != null) && (result == true))
            {
                Text = tbText.Text;
                return true;
            }
            else
            {
                return false;
            }

        }


        private void CloseWithOK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult=true;

        }

        private void CloseWithOK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // CanExecute can be queried before the text box field is assigned; leaving CanExecute
            // unset then keeps the command disabled.
            if (tbText == null)
                return;
            //Gültiger Name?
            e.CanExecute = tbText.Text.Trim() != String.Empty ;
        }
    }
}

namespace GARBEBEX
{
    /// <summary>
    /// GARBEBEX-Schlüssel der Software
    /// </summary>
    public sealed class GARBEBEXKey
    {
        public override string ToString()
        {
            return "<LICENCE_KEY>";
        }
    }
}
