using Microsoft.VisualBasic.CompilerServices;

namespace CylaTia.Migration
{
    [DesignerGenerated()]
    public partial class MigrationService
    {
        // Inherits System.ServiceProcess.ServiceBase

        // Service overrides dispose to clean up the component list.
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

        // The main entry point for the process
        [System.MTAThread()]
        [System.Diagnostics.DebuggerNonUserCode()]
        public static void Main()
        {
            if (System.Environment.UserInteractive)
            {
                var oService = new MigrationService();
                oService.DoStart();
                while (true)
                    System.Threading.Thread.Sleep(10000);
            }
            else
            {
                var ServicesToRun = new System.ServiceProcess.ServiceBase[] { new MigrationService() };
                System.ServiceProcess.ServiceBase.Run(ServicesToRun);
            }
        }

        // Required by the Component Designer

        private System.ComponentModel.IContainer components;

        // NOTE: The following procedure is required by the Component Designer
        // It can be modified using the Component Designer.
        // Do not modify it using the code editor.
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ServiceName = "CylaTia Migration Service";
        }
    }
}
