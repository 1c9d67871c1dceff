// Stand-in for Windows service control (System.ServiceProcess.ServiceController): the only
// service the program asks about is the print spooler, which here is the CUPS scheduler: Running
// while it answers, Stopped when it does not (CUPS_SERVER names the scheduler). Mono's own
// ServiceController throws NotImplementedException. Only the members that the program calls.
namespace System.ServiceProcess
{
    using WinHost;

    public enum ServiceControllerStatus
    {
        Stopped = 1,
        Running = 4,
    }

    public class ServiceController
    {
        public ServiceController(string name, string machineName)
        {
        }

        public ServiceControllerStatus Status
        {
            get { return Cups.Answers() ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped; }
        }
    }
}
