// Stand-in for the Windows Service Control Manager's ServiceController, which Mono does not
// implement on Linux. It controls no real service: each named service is Running until it is
// stopped, and Stop and Start only change that status and say so on the console.
using System.Collections.Generic;
using System.Threading;

namespace System.ServiceProcess
{
    public class ServiceController
    {
        private static readonly Dictionary<string, ServiceControllerStatus> statuses = new Dictionary<string, ServiceControllerStatus>();
        private readonly string serviceName;

        public ServiceController(string name)
        {
            serviceName = name;
        }

        public ServiceControllerStatus Status
        {
            get { return statuses.TryGetValue(serviceName, out var status) ? status : ServiceControllerStatus.Running; }
        }

        public void Stop()
        {
            SetStatus(ServiceControllerStatus.Stopped, "stopped");
        }

        public void Start()
        {
            SetStatus(ServiceControllerStatus.Running, "started");
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            if (!SpinWait.SpinUntil(() => Status == desiredStatus, timeout))
                throw new TimeoutException();
        }

        private void SetStatus(ServiceControllerStatus status, string word)
        {
            statuses[serviceName] = status;
            Console.WriteLine("Service " + serviceName + " " + word);
        }
    }
}
