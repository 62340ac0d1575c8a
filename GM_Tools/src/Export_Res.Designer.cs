namespace GM_Tools
{
   [global::System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
   [global::System.Diagnostics.DebuggerNonUserCode]
   internal class Export_Res
   {
      private static global::System.Resources.ResourceManager resourceMan;
      private static global::System.Globalization.CultureInfo resourceCulture;

      internal Export_Res()
      {
      }

      [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
      internal static global::System.Resources.ResourceManager ResourceManager
      {
         get
         {
            if (resourceMan == null)
               resourceMan = new global::System.Resources.ResourceManager("GM_Tools.Export_Res", typeof(Export_Res).Assembly);
            return resourceMan;
         }
      }

      [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
      internal static global::System.Globalization.CultureInfo Culture
      {
         get { return resourceCulture; }
         set { resourceCulture = value; }
      }

      internal static string Adressfehler
      {
         get { return ResourceManager.GetString("Adressfehler", resourceCulture); }
      }

      internal static string Aus
      {
         get { return ResourceManager.GetString("Aus", resourceCulture); }
      }

      internal static string BeginnNetzausfall
      {
         get { return ResourceManager.GetString("BeginnNetzausfall", resourceCulture); }
      }

      internal static string Ein
      {
         get { return ResourceManager.GetString("Ein", resourceCulture); }
      }

      internal static string Einheit
      {
         get { return ResourceManager.GetString("Einheit", resourceCulture); }
      }

      internal static string EndeNetzausfall
      {
         get { return ResourceManager.GetString("EndeNetzausfall", resourceCulture); }
      }

      internal static string GerätNichtErreichbar
      {
         get { return ResourceManager.GetString("GerätNichtErreichbar", resourceCulture); }
      }

      internal static string Status
      {
         get { return ResourceManager.GetString("Status", resourceCulture); }
      }

      internal static string Tageswechsel
      {
         get { return ResourceManager.GetString("Tageswechsel", resourceCulture); }
      }

      internal static string UnbekannterStatus
      {
         get { return ResourceManager.GetString("UnbekannterStatus", resourceCulture); }
      }

      internal static string Wert
      {
         get { return ResourceManager.GetString("Wert", resourceCulture); }
      }

      internal static string WertGültig
      {
         get { return ResourceManager.GetString("WertGültig", resourceCulture); }
      }

      internal static string WertNichtBerechenbar
      {
         get { return ResourceManager.GetString("WertNichtBerechenbar", resourceCulture); }
      }

      internal static string WertNochnichtVerfügbar
      {
         get { return ResourceManager.GetString("WertNochnichtVerfügbar", resourceCulture); }
      }

      internal static string WertUngültig
      {
         get { return ResourceManager.GetString("WertUngültig", resourceCulture); }
      }

      internal static string Zeit
      {
         get { return ResourceManager.GetString("Zeit", resourceCulture); }
      }
   }
}
