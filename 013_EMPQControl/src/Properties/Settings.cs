using System.Configuration;

namespace EMPQ_Control.Properties
{
    /// <summary>
    /// Settings of the control: SW_Name, the folder under DataDir for its files.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [ApplicationScopedSetting, DefaultSettingValue("EMPQ-SW")]
        public string SW_Name { get { return (string)this["SW_Name"]; } }
    }
}
