/*
 * A modal dialog that asks for one line of text. ShowModal puts the given text into the box and
 * shows the dialog. It writes the edited text back to the ref argument only when the dialog ends
 * with OK. The CloseWithOK command is enabled only while the trimmed text is not empty, and
 * executing it sets DialogResult to true, which closes the window.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Texteingabe
{
   public partial class TextInput : Window
   {
      public static RoutedCommand CloseWithOK = new RoutedCommand();

      public TextInput()
      {
         InitializeComponent();
      }

      public TextInput(Window Owner, string Title, string LabelText) : this()
      {
         this.Owner = Owner;
         this.Title = Title;
         lTextLabel.Content = LabelText;
      }

      public bool ShowModal(string Title, string LabelText, ref string Text)
      {
         this.Title = Title;
         lTextLabel.Content = LabelText;
         return ShowModal(ref Text);
      }

      public bool ShowModal(ref string Text)
      {
         tbText.Text = Text;
         // ShowDialog returns a nullable bool, and only true counts as OK. On cancel, Text keeps
         // the caller's value.
         if (ShowDialog() == true)
         {
            Text = tbText.Text;
            return true;
         }
         return false;
      }

      private void CloseWithOK_Executed(object sender, ExecutedRoutedEventArgs e)
      {
         DialogResult = true;
      }

      private void CloseWithOK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
      {
         // Guards against being queried before the text box exists. CanExecute then stays false.
         if (tbText == null)
            return;
         e.CanExecute = tbText.Text.Trim() != string.Empty;
      }

      private void Window_Activated(object sender, EventArgs e)
      {
         // Runs on every activation, so typing replaces the whole preset text.
         tbText.Focus();
         tbText.SelectAll();
      }
   }
}
