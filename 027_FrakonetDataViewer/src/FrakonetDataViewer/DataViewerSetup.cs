/*
 * Holds the list of selected data-point keys that is saved to and loaded from an XML file through
 * GeräteKonfiguration.Konfiguration, with static helpers to look keys up. A key matches only on
 * SysId, Interval and value type. IsInDiagramSelected is stored with the key but is not compared.
 * If loading fails, the caller still gets an empty setup along with the exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace FrakonetDataViewer
{
   [Serializable]
   public class DataViewerSetup : SWTOOLS.CopyableObject
   {  [XmlArray("SELECTED_DPKEYS")]
      [XmlArrayItem("DPKEY")]
      public List<DP_key> SelectedDPs { get; set; }

      public DataViewerSetup() { Init(); }

      public void Init()
      {
         // The existing list is cleared rather than replaced, so anyone holding a reference to it
         // sees it emptied.
         if (SelectedDPs == null)
            SelectedDPs = new List<DP_key>();
         else
            SelectedDPs.Clear();
      }

      public static Exception StoreConfig(DataViewerSetup DVS, string FilePath)
      {
         string dir = Path.GetDirectoryName(FilePath);
         // Creates the target folder first so that saving into a folder that does not exist yet
         // still works. The result of SaveToFile is returned unchanged.
         if (!Directory.Exists(dir))
            Directory.CreateDirectory(dir);
         return GeräteKonfiguration.Konfiguration.SaveToFile(FilePath, DVS);
      }

      public static Exception LoadConfig(out DataViewerSetup DVS, string FilePath)
      {
         object loaded;
         Exception ex = GeräteKonfiguration.Konfiguration.LoadFromFile(FilePath, typeof(DataViewerSetup), out loaded);
         // On failure the out parameter gets a fresh empty setup, so callers can always use DVS
         // and decide what to do from the returned exception.
         if (ex == null)
            DVS = (DataViewerSetup)loaded;
         else
            DVS = new DataViewerSetup();
         return ex;
      }

      /// <summary>
      /// Linear search over SelectedDPs. Two keys that differ only in IsInDiagramSelected count as
      /// the same data point.
      /// </summary>
      public static bool DPisSelected(DataViewerSetup Setup, DP_key DPK)
      {
         foreach (DP_key key in Setup.SelectedDPs)
         {
            if (key.SysId == DPK.SysId && key.Interval == DPK.Interval && key.DpValueType == DPK.DpValueType)
               return true;
         }
         return false;
      }

      /// <summary>
      /// Returns the stored instance itself, so callers can change its IsInDiagramSelected in
      /// place. Returns null when no key matches.
      /// </summary>
      public static DP_key Get_DP_Key(CurveDPDescriptionEntry CDPE, DataViewerSetup DVS)
      {
         foreach (DP_key key in DVS.SelectedDPs)
         {
            if (key.SysId == CDPE.SysId && key.Interval == CDPE.Interval && key.DpValueType == CDPE.dpValueType)
               return key;
         }
         return null;
      }
   }


   [Serializable]
   public class DP_key
   {
      [XmlAttribute]
      public uint SysId { get; set; }
      [XmlAttribute]
      public uint Interval { get; set; }
      [XmlAttribute]
      public DpValueType DpValueType { get; set; }
      [XmlAttribute]
      public bool IsInDiagramSelected { get; set; }

      /// <summary>
      /// XmlSerializer needs this parameterless constructor. Defaults are ids 0, value type ABS and
      /// shown in the diagram.
      /// </summary>
      public DP_key()
      {
         SysId = 0;
         Interval = 0;
         this.DpValueType = FrakonetDataViewer.DpValueType.ABS;
         IsInDiagramSelected = true;
      }

      public DP_key(uint SysId, uint Interval, DpValueType DpValueType, bool IsInDiagramSelected)
      {
         this.SysId = SysId;
         this.Interval = Interval;
         this.DpValueType = DpValueType;
         this.IsInDiagramSelected = IsInDiagramSelected;
      }
   }

}
