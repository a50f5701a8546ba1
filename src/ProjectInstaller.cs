/*
 * Installer that install tools discover; its constructor registers the service through
 * designer-built installers.
 */
using System.ComponentModel;
using System.Configuration.Install;

namespace TorleVik
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }
    }
}
