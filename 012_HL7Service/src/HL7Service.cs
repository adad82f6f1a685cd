/*
 * Hosts the HL7 engine as a Windows service or in a console. OnStart opens the executable's
 * configuration and upgrades it step by step, then loads the database service and checks the hot
 * folders and the queue table. It then starts an outbound, an inbound and a DICOM mapper thread,
 * each according to its configuration flag. The three thread fields are shared by every lifecycle
 * handler, and OnStop, OnPause and OnContinue forward to whichever threads were created.
 * StartAsConsole runs the same OnStart and OnStop around a wait that ends on Enter or when
 * ThreadBase.IsRunning turns false.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceProcess;
using System.Configuration;
using HL7MSG;
using DAL;
using System.IO;
using System.Runtime.InteropServices;
using IHL7;
using System.Threading;

namespace HL7Service
{
    public class HL7Service : ServiceBase
    {
        private System.Configuration.Configuration _config;
        /// <summary>
        /// The worker that created this service; OnStop casts it to RZHL7Service to read
        /// StartAsService, so it has to be an RZHL7Service.
        /// </summary>
        private IServiceWorker worker;
        /// <summary>
        /// Each thread stays null unless its feature is enabled in configuration or start got that
        /// far, which is why every handler checks for null.
        /// </summary>
        private ThreadBase inBoundThread, outBoundThread, dICOMMapperThread;
        private System.ComponentModel.IContainer components;

        private static System.Threading.ManualResetEvent pause = new System.Threading.ManualResetEvent(false);

        [DllImport("ADVAPI32.DLL")]
        public static extern bool SetServiceStatus(IntPtr hServiceStatus, SERVICE_STATUS lpServiceStatus);

        // The constructor of the service
        public HL7Service(IServiceWorker sw)
        {
            this.InitializeComponent();
            worker = sw;
        }

        public static bool IsRunning
        {
            get
            {
                return ThreadBase.IsRunning;
            }

        }

        /// <summary>
        /// ServiceBase.Run blocks and hands the process to the service control manager until the
        /// service stops.
        /// </summary>
        public void start()
        {
            ServiceBase.Run(this);
        }

        public void StartAsConsole(string[] args)
        {
            Console.WriteLine("Starting service...");
            this.OnStart(args);
            Console.WriteLine("Press <return> to exit");
            // Polls every 500 ms. KeyAvailable is tested first so ReadKey never blocks, and any
            // key other than Enter is read and ignored.
            while (IsRunning && !(Console.KeyAvailable && Console.ReadKey().Key == ConsoleKey.Enter))
            {
                Thread.Sleep(500);
            }
            Console.WriteLine("Stopping ...");
            this.OnStop();
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                Logger.Information("Service getting started!", (int)RZLogCodes.CC_ServiceStartMethodStarted);
                // The folder comes from the first command-line argument, cut after its last
                // backslash. The configuration is then opened for HL7Service.exe in that folder,
                // whatever the running file is called.
                string CommandFileString = System.Environment.GetCommandLineArgs()[0];
                CommandFileString = CommandFileString.Remove(CommandFileString.LastIndexOf("\\") + 1);

                string au_local = CommandFileString + "HL7Service.exe";

                _config = ConfigurationManager.OpenExeConfiguration(au_local);
                // Upgrades run in version order. When one reports a change, the file is reopened
                // so the next step works on the saved result. The last step is not followed by a
                // reopen, and the handler is built from the _config it leaves.
                if (ConfigurationHandler.UpgradeConfigFileToVersion1_3(ref _config, true))
                {
                    _config = ConfigurationManager.OpenExeConfiguration(au_local);
                }
                if (ConfigurationHandler.UpgradeConfigFileToVersion1_4(ref _config, true))
                {
                    _config = ConfigurationManager.OpenExeConfiguration(au_local);
                }
                if (ConfigurationHandler.UpgradeConfigFileToVersion2_2(ref _config, true))
                {
                    _config = ConfigurationManager.OpenExeConfiguration(au_local);
                }
                ConfigurationHandler.UpgradeConfigFileToVersion2_3(ref _config, true); //SilentMode = true

                ConfigurationHandler conf = new ConfigurationHandler(_config);

                // The provider name is read from the HL7ConnectionString entry, so that entry must
                // exist in the configuration.
                DAL.DBService.LoadCurrentDBService(conf.ConnectionString,
                   _config.ConnectionStrings.ConnectionStrings["HL7ConnectionString"].ProviderName, true);


                // Hot-folder paths are checked only when that mode is on; a missing folder aborts
                // the start through the catch below.
                if (conf.IsIncomingHotFolder && !Directory.Exists(conf.IncomingHotFolderPath))
                    throw new ApplicationException("Incoming foler does not exist: " +
                        conf.IncomingHotFolderPath);

                if (conf.IsOutgoingHotFolder && !Directory.Exists(conf.OutgoingHotFolderPath))
                    throw new ApplicationException("Outgoing foler does not exist: " +
                        conf.OutgoingHotFolderPath);

                // One creator serves both the queue-table check and the outbound thread, and false
                // is passed as its LoadTables argument.
                MappingMessageCreator mmc = new MappingMessageCreator(_config, false);
                // Throws when the queue table is missing or its structure is rejected, so no
                // thread starts without a usable queue.
                mmc.CheckQueueTable();

                if (conf.OutboundEnabled)
                {
                    outBoundThread = new OutboundThread(mmc, _config);
                    outBoundThread.Start();
                }

                if (conf.InboundEnabled)
                {
                    inBoundThread = new InboundThread(new MappingMessageProcessor(_config, false), _config);
                    inBoundThread.Start();
                }

                if (conf.RunDICOMMApping)
                {
                    // The DICOM mapper gets the configuration of DICOMMapper.exe in the same
                    // folder, not the service's own configuration.
                    System.Configuration.Configuration dmapconfig = ConfigurationManager.
                                            OpenExeConfiguration(CommandFileString + "DICOMMapper.exe");

                    dICOMMapperThread = new DICOMMapperThread(dmapconfig, CommandFileString);
                    dICOMMapperThread.Start();
                }

                
            }
            catch (Exception ex)
            {
                // Threads already started are stopped before the exception is rethrown to the
                // caller.
                Logger.Error("Service failed to start: ", ex, (int)RZLogCodes.CC_ServiceFailedToStart);
                if (inBoundThread != null)
                    inBoundThread.Stop();
                if (outBoundThread != null)
                    outBoundThread.Stop();
                if (dICOMMapperThread != null)
                    dICOMMapperThread.Stop();
                throw;
            }
            Logger.Information("Service started!", (int)RZLogCodes.CC_ServiceStarted);
        }

        protected override void OnStop()
        {
            // RequestAdditionalTime asks the service control manager for 4000 ms more. It is
            // skipped in console mode, where no service controller is waiting.
            if ((worker as RZHL7Service).StartAsService)
            {
                this.RequestAdditionalTime(4000);
            }

            if (inBoundThread != null)
                inBoundThread.Stop();
            if (outBoundThread != null)
                outBoundThread.Stop();
            if (dICOMMapperThread != null)
                dICOMMapperThread.Stop();

            Logger.Information("Service stopped", (int)RZLogCodes.CC_ServiceStopped);
        }

        protected override void OnPause()
        {
            if (inBoundThread != null)
                inBoundThread.Pause();
            if (outBoundThread != null)
                outBoundThread.Pause();
            if (dICOMMapperThread != null)
                dICOMMapperThread.Pause();
            Logger.Information("Service paused", (int)RZLogCodes.CC_ServicePaused);
        }

        protected override void OnContinue()
        {
            if (inBoundThread != null)
                inBoundThread.Resume();
            if (outBoundThread != null)
                outBoundThread.Resume();
            if (dICOMMapperThread != null)
                dICOMMapperThread.Resume();
            Logger.Information("Service resumed", (int)RZLogCodes.CC_ServiceResume);
        }

        protected override void OnCustomCommand(int command)
        {
            Logger.Information(DateTime.Now.ToLongTimeString() + " - Custom command received: " + command, (int)RZLogCodes.CC_ServiceCustomCommandReceived);
            switch (command)
            {
                case 128: // Stop the Service within .NET
                    this.OnStop();
                    break;
                case 129: // Start the Service within .NET
                    // OnStart never reads args, so passing null is harmless.
                    this.OnStart(null);
                    break;
                // Command 130 is accepted and does nothing.
                case 130:

                    break;
                default:
                    // Unknown commands only log the current time, with code 32.
                    Logger.Information(DateTime.Now.ToLongTimeString(), 32);
                    break;
            }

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
		
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() 
        {
            // 
            // HL7Service
            // 
            this.AutoLog = true;
            this.CanPauseAndContinue = true;
            this.CanHandleSessionChangeEvent = false;
            this.CanShutdown = true;
            this.ServiceName = "HL7Service";

        }
    }

}
