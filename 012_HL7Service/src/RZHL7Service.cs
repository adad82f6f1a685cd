/*
 * Decides how HL7Service is hosted. run creates the service and either hands it to the service
 * control manager or runs it in the console, based on StartAsService. StartAsService defaults to
 * true and is switched off by Program for -run.
 */
using System;
using HL7MSG;

namespace HL7Service
{
    class RZHL7Service : IServiceWorker
    {

        private bool _startAsService = true;


        public bool StartAsService
        {
            get { return _startAsService; }
            set { _startAsService = value; }
        }

        public void start(bool asService)
        {
            if (!asService)
            {
                Console.WriteLine("Starting ...");
                Console.WriteLine("Press <return> to exit");
                Console.ReadLine();
            }
        }

        public void stop()
        {
            Console.WriteLine("Stopping ...");
        }

        public void run(string[] args)
        {
            if (StartAsService)
            {
                // The worker passes itself in, so HL7Service.OnStop can read StartAsService.
                HL7Service hl7Svc = new HL7Service(this);
                hl7Svc.start();
            }
            else
            {
                HL7Service hl7Svc = new HL7Service(this);
                // use console
                hl7Svc.StartAsConsole(args);
            }
        }
    }
}
