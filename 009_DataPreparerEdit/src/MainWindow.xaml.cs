using System;
using System.Windows;
using DataAccess_Database;

namespace DataPreparerEdit
{
    /// <summary>
    /// The start page with the two screens. The data access connects RAW_EMIS and PREP_EMIS as
    /// DATAPREPARER.XML gives them; a screen takes the start page's place until its OK or Cancel.
    /// </summary>
    public partial class MainWindow : Window
    {
        DataPreparerCommonObjects DPObjects = new DataPreparerCommonObjects();

        public MainWindow()
        {
            InitializeComponent();

            DataAccessDatabase DA = new DataAccessDatabase();
            Exception Err = DA.Connect_All();
            if (Err != null)
            {
                MessageBox.Show(Err.Message, Properties.Resources.FEHLER, MessageBoxButton.OK, MessageBoxImage.Error);
                ucStart.IsEnabled = false;
            }
            DPObjects.DA = DA;
        }

        private void ShowConfigControl(IDPEConfigControl Control)
        {
            Control.ShowControl(gControl, DPObjects);
        }

        private void bZählerkorrektur_Click(object sender, RoutedEventArgs e)
        {
            ShowConfigControl(new CounterCorrectionControl());
        }

        private void bDatenpunktauswahl_Click(object sender, RoutedEventArgs e)
        {
            ShowConfigControl(new DatapointSelectionControl());
        }
    }
}
