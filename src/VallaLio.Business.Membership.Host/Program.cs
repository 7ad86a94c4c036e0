using System;
using System.Threading;
using VallaLio.Business.Membership.Helper;

namespace VallaLio.Business.Membership.Host
{
    /// <summary>
    /// The start of the back end: sets the framework going from the configuration, then serves
    /// until stopped (Ctrl+C).
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            UnityBootstrapping.Initialize();

            var hosts = MembershipHost.Open();
            foreach (var host in hosts)
                foreach (var endpoint in host.Description.Endpoints)
                    Console.WriteLine("Listening at {0}", endpoint.Address.Uri);

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            stop.WaitOne();

            hosts.ForEach(host => host.Close());
        }
    }
}
