/*
 * Holds XML-serializable configuration data: an abstract base whose attributes describe a
 * configuration's device class, description, version, date and complete or partial type, and a
 * demand and peak-power profile that raises change notifications. PROFILE setters compare before
 * assigning, so PropertyChanged fires only on a real change.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

using TalriTra;

namespace DrameNo
{
    // Typ der Konfigurationsdatei
    public enum ConfigType
    {
        Complete,
        Partial
    }

    [Serializable]
    public abstract class DRAMENO_BASE
    {
        private UInt32 config_Version;

        /// <summary>
        /// Each derived configuration implements this; the argument is typed as object, so an
        /// implementation must check or cast it itself.
        /// </summary>
        public abstract void CheckAndCompleteConfig(object MPSOURCEs);

        [XmlAttribute]
        public Geräteklasse Config_DeviceClass { get; set; }
        [XmlAttribute]
        public string Config_Description { get; set; }
        [XmlAttribute]
        public UInt32 Config_Version { get => config_Version; set => config_Version = value; }
        [XmlAttribute]
        public UInt32 Config_Date { get; set; } = 0;
        [XmlAttribute]
        public ConfigType Config_Type { get; set; } = ConfigType.Complete;                       // der Typ der Konfigurationsdatei (Komplett / Partiell)

        public DRAMENO_BASE()
        {
        }

        /// <summary>
        /// Writes through the property, setting the version to 0, the same value an unset version
        /// holds.
        /// </summary>
        public void MarkChanged() => Config_Version = 0;
    }

    [Serializable]
    public class PROFILE : INotifyPropertyChanged
    {
        private double targetDemand;
        /// <summary>
        /// Uses exact double comparison, so any difference, however small, counts as a change and
        /// raises the event.
        /// </summary>
        public double TargetDemand { get => targetDemand; set { if (targetDemand != value) { targetDemand = value; OnPropertyChanged(nameof(TargetDemand)); } } }
        private double targetDemandMin;
        public double TargetDemandMin { get => targetDemandMin; set { if (targetDemandMin != value) { targetDemandMin = value; OnPropertyChanged(nameof(TargetDemandMin)); } } }
        private double targetDemandMax;
        public double TargetDemandMax { get => targetDemandMax; set { if (targetDemandMax != value) { targetDemandMax = value; OnPropertyChanged(nameof(TargetDemandMax)); } } }

        private double peakPower;
        public double PeakPower { get => peakPower; set { if (peakPower != value) { peakPower = value; OnPropertyChanged(nameof(PeakPower)); } } }
        private double peakPowerHysteresis;
        public double PeakPowerHysteresis { get => peakPowerHysteresis; set { if (peakPowerHysteresis != value) { peakPowerHysteresis = value; OnPropertyChanged(nameof(PeakPowerHysteresis)); } } }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call skips raising when nothing is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Assigns the backing fields directly, so construction raises no notifications; a new
        /// profile spans demand 0 to 6500 with peak power 6500 and hysteresis 6.
        /// </summary>
        public PROFILE()
        {
            targetDemand = 0.0;
            targetDemandMin = 0.0;
            targetDemandMax = 6500;
            peakPower = 6500;
            peakPowerHysteresis = 6;
        }
    }
}
