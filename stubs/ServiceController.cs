// Stand-in for the Windows service manager (System.ServiceProcess.ServiceController), which these machines lack:
// a service's status is the word Stopped or Running in a file named after it in STUBS_DIR (the working folder when unset).
using System.IO;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus { Stopped = 1, Running = 4 }

    public class ServiceController : ComponentModel.Component
    {
        public string ServiceName { get; set; }

        private string StatusFile
        {
            get { return Path.Combine(Environment.GetEnvironmentVariable("STUBS_DIR") ?? ".", ServiceName); }
        }

        public ServiceControllerStatus Status
        {
            get
            {
                if (!File.Exists(StatusFile))
                {
                    throw new InvalidOperationException("Service " + ServiceName + " was not found on this computer.");
                }
                return (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), File.ReadAllText(StatusFile).Trim());
            }
        }

        public void Start()
        {
            File.WriteAllText(StatusFile, "Running");
        }
    }
}
