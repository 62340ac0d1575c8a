internal static class AssemblyVersionInfo
{
    public const string Copyright = "©2018 Northwind Systems Ltd";
    public const string CurrentVersion = "1.44.0.7154";
    public const string CurrentFileVersion = "1.44.0.7154";
    public const string AssemblyCompany = "Northwind Systems Ltd";
    public const string AssemblyProduct = "Northwind OPC UA .NET Toolkit";
}
