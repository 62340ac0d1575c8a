using System;
using System.Windows.Controls;
using DrameNo;
using SWCOM;
using TalriTra;

namespace GARNENO_Interfaces
{
    /// <summary>
    /// Where a device control takes its configuration from: the server (SWC.LoadConfig) or the
    /// caller's argument.
    /// </summary>
    public enum ConfigSource { Server, Argument }

    public delegate void UserControlClosedEventHandler(object sender);
    public delegate bool StatusMessageRequestEventHandler(string Message, AnzeigeMode Mode);
    public delegate bool AttachmentOpenedEventHandler(Garneno_Ereignis Event_With_Attachment);

    /// <summary>
    /// The configuration control of a device, shown by the device manager (019).
    /// </summary>
    public interface IConfigControl
    {
        event StatusMessageRequestEventHandler StatusMessageRequest;
        event StatusMessageRequestEventHandler StatusMessage2Request;
        AuftragsStatus ReadConfigFromDevice();
        void UpdateGerätInfo();
        void SetFocus();
        bool ParameterGeändert { get; }
        bool ConfigControlActive { get; }
    }

    /// <summary>
    /// A page that edits a part of the configuration: ShowControl takes the parent's place in
    /// ParentContainer, HideControl puts it back and raises UserControlClosed.
    /// </summary>
    public interface IPartialConfigControl
    {
        event UserControlClosedEventHandler UserControlClosed;
        UserControl ShowControl(Panel ParentContainer, bool IsConfigControl, DRAMENO_BASE Config_Base);
        void HideControl();
        bool ParameterGeändert { get; }
        bool IsConfigControl { get; }
        bool IsConfigControlActive { get; }
    }

    public interface IMonitorControl
    {
        event UserControlClosedEventHandler UserControlClosed;
        UserControl ShowControl(Panel ParentContainer);
        void HideControl();
    }

    public interface IMonitorControl_WithConfig
    {
        event UserControlClosedEventHandler UserControlClosed;
        UserControl ShowControl(Panel ParentContainer, DRAMENO_BASE Config_Base);
        void HideControl();
    }

    /// <summary>
    /// A monitor that follows a changed configuration.
    /// </summary>
    public interface IUpdateableMonitorControl
    {
        void UpdateMonitorControl(DRAMENO_BASE Config);
    }
}
