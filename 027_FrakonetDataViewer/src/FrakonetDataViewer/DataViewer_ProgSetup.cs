using System;
using System.IO;
using Diagramm;
using DataPreparerToolsAndDef;
using SWTOOLS;
using TalriTra;

namespace FrakonetDataViewer
{
   /// <summary>
   /// A DIFF curve shows the difference of each interval, or that difference scaled to one hour.
   /// </summary>
   public enum Diff_Calculation { PerInterval, PerHour }

   /// <summary>
   /// The program settings, kept as XML in SYSTEMDIR\KONFIGPRGDATA\FrakonetDataViewer\ProgSetup.xml
   /// beside the default setup. The command line overrides them for a run; they are stored on close.
   /// </summary>
   [Serializable]
   public class DataViewer_ProgSetup : CopyableObject
   {
      public string LastSetupFilePath { get; set; }
      public bool ShowAllIntervals { get; set; }
      public bool ShowDiffDPs { get; set; }
      /// <summary>
      /// Seconds shown back from now at the start.
      /// </summary>
      public uint StartTimeRange { get; set; }
      public CurveStyle CurveStyle { get; set; }
      public bool IgnoreInactiveDevices { get; set; }
      public bool OnlyChannels { get; set; }
      public DP_Grouping DP_Grouping { get; set; }
      public Diff_Calculation Diff_Calculation { get; set; }
      public bool CounterBeginsAtZero { get; set; }

      public DataViewer_ProgSetup()
      {
         LastSetupFilePath = string.Empty;
         ShowDiffDPs = true;
         StartTimeRange = 24 * 3600;
      }

      static string FilePath
      {
         get { return FTools.GetSystempfad() + @"KONFIGPRGDATA\FrakonetDataViewer\ProgSetup.xml"; }
      }

      /// <summary>
      /// Never leaves Setup null: without a readable file the defaults are used.
      /// </summary>
      public static Exception LoadConfig(out DataViewer_ProgSetup Setup)
      {
         object loaded;
         Exception ex = GeräteKonfiguration.Konfiguration.LoadFromFile(FilePath, typeof(DataViewer_ProgSetup), out loaded);
         Setup = ex == null ? (DataViewer_ProgSetup)loaded : new DataViewer_ProgSetup();
         return ex;
      }

      public static Exception StoreConfig(DataViewer_ProgSetup Setup)
      {
         Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
         return GeräteKonfiguration.Konfiguration.SaveToFile(FilePath, Setup);
      }
   }
}
