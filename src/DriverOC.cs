/*
 * Starts a Windows service if it is stopped, waits until it reports running, then reads tuning
 * controls through the overclocking SDK. It writes one event-log entry when either of two controls
 * shows a non-default state. Main polls the service and calls GetCPUMemoryOC_status once it is
 * running. That method builds a TuningInfo, which initializes the library instance and returns
 * only the enabled controls. Nothing is written when neither check trips.
 */
using System.Collections.Generic;

using System.ServiceProcess;
using System.Diagnostics;

using Intel.Overclocking.SDK.Tuning;

namespace CMStatus
{
    class Program
    {

        static EventLog outlog = new EventLog();

        static TuningInfo tuningInfo;
        private static List<ClientTuningControl> TuningControls { get; set; }

        static void Main(string[] args)
        {
            

            bool serviceRunning = false;
            outlog.Source = "PowerBIOSServer_Out";
            outlog.Log = "OutLog";

            // Each pass makes a new controller, so Status is read fresh. While the service is in a
            // pending state, neither branch runs and the loop polls again.
            while (!serviceRunning) {
                ServiceController sc = new ServiceController();
                sc.ServiceName = "XTU3SERVICE";              

                if (sc.Status == ServiceControllerStatus.Stopped)
                {                   
                    sc.Start();
                }
                else if (sc.Status == ServiceControllerStatus.Running)
                {
                    serviceRunning = true;
                    GetCPUMemoryOC_status();
                }
                sc.Dispose();
            }
        }
      

      

        private static void GetCPUMemoryOC_status() {
            bool cpu_oc = false;
            bool memory_oc = false;

            tuningInfo = new TuningInfo();
            TuningControls = tuningInfo.GetAvailableControls();
            // Control 29 counts as raised only when its active value exceeds its default. If the
            // value is equal or lower, or the control is missing or disabled, cpu_oc stays false.
            if (TuningControls.Find(x => x.Id == 29) != null)
            {
                decimal defvalue = TuningControls.Find(x => x.Id == 29).DefaultValue;
                decimal activevalue = TuningControls.Find(x => x.Id == 29).ActiveValue;
                if (activevalue > defvalue)
                {
                    cpu_oc = true;
                }
                else
                {
                    cpu_oc = false;
                }
            }
           
            if (TuningControls.Find(x => x.Id == 64) != null)
            {
                decimal activevalue = TuningControls.Find(x => x.Id == 64).ActiveValue;
                // The value is compared by its text, so anything not printed exactly as "0" counts
                // as set. For example, 0 gives false, while 1.5 or 0.0 gives true.
                if (activevalue.ToString() == "0")
                {
                    memory_oc = false;
                }
                else {
                    memory_oc = true;
                }
            }           

            if (cpu_oc || memory_oc)
            {
                outlog.WriteEntry("Arg666^" + 3);
                
            }
     
        }

    }

    /// <summary>
    /// Each construction calls Initialize on the shared library instance again.
    /// </summary>
    public class TuningInfo
    {
        private ITuningLibrary tuning;


        public TuningInfo()
        {

            this.tuning = TuningLibrary.Instance;
            tuning.Initialize();
        }

        public List<ClientTuningControl> GetAvailableControls()
        {
            // Returns a new list holding only enabled controls, or null when the library reference
            // is null.
            if (tuning != null)
            {
                var tunables = tuning.GetAvailableControls();
                var result = new List<ClientTuningControl>();
                foreach (ClientTuningControl control in tunables)
                {
                    if (control.Enabled)
                    {
                        // Only add controls that are currently reporting they are enabled.
                        result.Add(control);
                    }
                }

                return result;
            }

            return null;
        }

        public ClientTuningControl GetClientTuningControl(uint controlId)
        {
            if (tuning != null)
            {
                return tuning.GetControl(controlId);
            }
            return null;
        }


        /// <summary>
        /// Unlike the other members, Tune does not check the library reference for null.
        /// </summary>
        public bool Tune(uint id, decimal value, out bool rebootRequired)
        {
            return tuning.Tune(id, value, out rebootRequired);
        }

    }
}
