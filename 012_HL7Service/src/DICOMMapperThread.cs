/*
 * Runs DICOM mapping on a worker thread managed by ThreadBase. The constructor builds one
 * DICOMMapping from the given configuration and executable folder. ServiceWorkerMethod then calls
 * its ProccessPortions again and again until the shared ThreadBase.isStopped flag is set. An error
 * in a single pass is logged and the loop goes on. A thread abort, or an error escaping the loop,
 * clears IsStarted, calls OnMapperStop and stops the base thread.
 */
using System;
using DICOMMapperLib;
using HL7MSG;
using System.Configuration;

namespace HL7Service
{
    public class DICOMMapperThread : ThreadBase
    {
        /// <summary>
        /// Set when the worker method begins and cleared on abort or on an error that ends the
        /// loop; IsStarted exposes it read-only.
        /// </summary>
        private bool _IsStarted;
        private DICOMMapping _DMap;
        public bool IsStarted { get { return _IsStarted; } }


        // Constructor
        public DICOMMapperThread(Configuration config, string exeLocation)
            : base("DICOM Mapper", config)
        {
            _config = config;
            _DMap = new DICOMMapping(config, exeLocation);
        }



        protected override void ServiceWorkerMethod()
        {
            _IsStarted = true;
            try
            {
                while (!ThreadBase.isStopped)
                {
                    Logger.Information("DICOM mapper thread started.", (int)RZLogCodes.CC_DICOMMapThreadStarted);
                    while (!ThreadBase.isStopped)
                    {
                        try
                        {
                            // Passes run back to back with no wait in this loop, so any pacing
                            // between them comes from ProccessPortions itself.
                            if (_DMap != null)
                                _DMap.ProccessPortions();
                        }
                        catch (System.Threading.ThreadAbortException ex)
                        {
                            // On abort the flag is cleared and OnMapperStop runs before base.Stop,
                            // so the mapper is told to stop before the thread is.
                            Logger.Information(_ThreadName + ": Aborting. " + ex.Message, (int)RZLogCodes.CC_DICOMMapThreadAborting);
                            _IsStarted = false;
                            _WorkerThread.Abort();
                            if (_DMap != null)
                                _DMap.OnMapperStop();
                            base.Stop();
                        }
                        catch (Exception ex)
                        {
                            // Other errors end only the current pass, so one failing portion does
                            // not end the thread.
                            Logger.Error(_ThreadName + ": ", ex, (int)RZLogCodes.CC_ErrorInDICOMMapThread);
                        }
                    } // while (!isStopped)
                } // while (!isStopped)
                
            }
            catch (System.Threading.ThreadAbortException)
            {
                // An abort raised outside the inner try ends the same way as the inner abort
                // handler: flag cleared, mapper stopped, base thread stopped.
                _IsStarted = false;
                if (_DMap != null)
                    _DMap.OnMapperStop();
                base.Stop();
            }
            catch (Exception ex)
            {
                _IsStarted = false;
                Logger.Error("An error occured in DICOM Mapper Thread main loop: ", ex, (int)RZLogCodes.CC_DICOMMapThreadAborting);
                if (_DMap != null)
                    _DMap.OnMapperStop();
                base.Stop();
            }
        }

    }

}
