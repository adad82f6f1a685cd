/*
 * Installer found through RunInstaller(true). It registers the service as HL7Service, running
 * under the LocalSystem account and starting automatically.
 */
using System.Configuration.Install;
using System.ServiceProcess;
using System.ComponentModel;
using HL7MSG;


namespace HL7Service
{
    [RunInstaller(true)]
    public class ProjectInstaller : System.Configuration.Install.Installer
    {
        private System.ComponentModel.IContainer components;

        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;
        private System.ServiceProcess.ServiceInstaller serviceInstaller1;

        public ProjectInstaller()
        {
            // This call is required by the Designer.
            InitializeComponent();

        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
		
        private void InitializeComponent() {
            this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();
            this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();
            // 
            // serviceProcessInstaller1
            // 
            this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
           // 
            // serviceInstaller1
            // 
            this.serviceInstaller1.Description = "HL7 Messaging Service. This service is an interface engine that can send and recieve data from/to a database using HL7 protocol over TCP/IP.";
            this.serviceInstaller1.DisplayName = "HL7 Runtime Service";
            this.serviceInstaller1.ServiceName = "HL7Service";
            this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            
            this.serviceInstaller1.Description = "SOLVINIX Software Services HL7Kit2017 Runtime Service. Sends and recieves HL7 Messages over TCP/IP or using hot folders.";

           
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
                                                                                       this.serviceProcessInstaller1,
                                                                                       this.serviceInstaller1});
        }
	}
}
