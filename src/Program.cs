/*
 * Entry point that hands the Updator service to the Windows service host.
 */
using System.ServiceProcess;

namespace UpdatingUpdator
{
    internal static class Program
    {
        private static void Main()
        {
            var servicesToRun = new ServiceBase[] {new Updator()};
            ServiceBase.Run(servicesToRun);
        }
    }
}
