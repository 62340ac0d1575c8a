using System;
using System.Windows;
using System.Windows.Markup;

namespace DB_Password
{
    /// <summary>
    /// Changes the Firebird password of the user Cml_User: the old and the new password are
    /// entered, OK changes it and closes the window, an error is shown and the window stays open.
    /// </summary>
    public partial class ChangePasswordWin : Window
    {
        public ChangePasswordWin()
        {
            InitializeComponent();
        }

        public string Cml_Culture
        {
            get { return Language.IetfLanguageTag; }
            set { Language = XmlLanguage.GetLanguage(value); }
        }

        public string Cml_User
        {
            get { return tbUser.Text; }
            set { tbUser.Text = value; }
        }

        private void bOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DB_password.ChangePassword(Cml_User, pbOld.Password, pbNew.Password);
                DialogResult = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
