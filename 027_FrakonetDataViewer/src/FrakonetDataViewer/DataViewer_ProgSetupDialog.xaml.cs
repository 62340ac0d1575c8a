using System;
using System.Windows;
using Diagramm;
using DataPreparerToolsAndDef;

namespace FrakonetDataViewer
{
   /// <summary>
   /// Edits Setup, a copy of the program settings; OK ends with DialogResult true.
   /// </summary>
   public partial class DataViewer_ProgSetupDialog : Window
   {
      public DataViewer_ProgSetup Setup { get; private set; }

      public DataViewer_ProgSetupDialog(Diagram Diag, string SetupFilePath)
      {
         InitializeComponent();
         Setup = new DataViewer_ProgSetup();
         Owner = Window.GetWindow(Diag);
         tbSetupFile.Text = SetupFilePath;
         cbCurveStyle.ItemsSource = Enum.GetValues(typeof(CurveStyle));
         cbDP_Grouping.ItemsSource = Enum.GetValues(typeof(DP_Grouping));
         cbDiff_Calculation.ItemsSource = Enum.GetValues(typeof(Diff_Calculation));
      }

      /// <summary>
      /// Bound when shown: the caller copies its settings into Setup after the constructor.
      /// </summary>
      private void Window_Loaded(object sender, RoutedEventArgs e)
      {
         DataContext = Setup;
      }

      private void bOK_Click(object sender, RoutedEventArgs e)
      {
         DialogResult = true;
      }
   }
}
