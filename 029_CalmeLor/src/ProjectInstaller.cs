/*
 * Installer picked up by the install tools through RunInstaller(true): the constructor builds the
 * designer-configured installers, which register service CalmeLor to start automatically under
 * LocalSystem; both AfterInstall handlers do nothing.
 */
namespace CalmeLor
{
    using System.Configuration.Install;
    using System.ServiceProcess;

    [System.ComponentModel.RunInstallerAttribute(true)]
    public partial class ProjectInstaller : System.Configuration.Install.Installer
    {
        public ProjectInstaller()
        {
            this.InitializeComponent();
        }

        private void serviceInstaller1_AfterInstall(object sender, System.Configuration.Install.InstallEventArgs e)
        {
        }

        private void serviceProcessInstaller1_AfterInstall(object sender, System.Configuration.Install.InstallEventArgs e)
        {
        }
    }
}
