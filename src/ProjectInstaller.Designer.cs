using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.ServiceProcess;

namespace CylaTia.Migration
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        // Installer overrides Dispose to clean up the component list.
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components is not null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        // Required by Component Designer
        private System.ComponentModel.IContainer components;
        private System.ServiceProcess.ServiceProcessInstaller _ServiceProcessInstaller1;

        internal virtual System.ServiceProcess.ServiceProcessInstaller ServiceProcessInstaller1
        {
            get
            {
                return _ServiceProcessInstaller1;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _ServiceProcessInstaller1 = value;
            }
        }

        private System.ServiceProcess.ServiceInstaller _ServiceInstaller1;

        internal virtual System.ServiceProcess.ServiceInstaller ServiceInstaller1
        {
            get
            {
                return _ServiceInstaller1;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                _ServiceInstaller1 = value;
            }
        }

        // NOTE: The following procedure is required by the Component Designer
        // It can be modified using the Component Designer.
        // Do not modify it using the code editor.
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            ServiceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            ServiceInstaller1 = new System.ServiceProcess.ServiceInstaller();
            // 
            // ServiceProcessInstaller1
            // 
            ServiceProcessInstaller1.Account = ServiceAccount.LocalSystem;
            ServiceProcessInstaller1.Password = null;
            ServiceProcessInstaller1.Username = null;
            // 
            // ServiceInstaller1
            // 
            ServiceInstaller1.DisplayName = "CylaTia Migration Service";
            ServiceInstaller1.ServiceName = "MEDMS";
            ServiceInstaller1.Description = "CylaTia Migration Service";
            ServiceInstaller1.StartType = ServiceStartMode.Automatic;
            // 
            // ProjectInstaller
            // 
            Installers.AddRange(new Installer[] { ServiceProcessInstaller1, ServiceInstaller1 });
        }
        public ProjectInstaller()
        {

            // This call is required by the Component Designer.
            InitializeComponent();
        }
    }
}
