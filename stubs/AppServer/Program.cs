// Stand-in application server: hosts AppServerService, the plain replacement for the real
// application server, which is a whole host program and is not rebuilt here.
using System;
using System.ServiceModel;
using System.Threading;
using KSoPcontBD.ServiceReference;

namespace AppServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8523;
            Host(port);
            Console.WriteLine("AppServer listening on net.tcp://localhost:" + port + "/IKSoPcontWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Opens the service on this machine's port; the caller closes the host.</summary>
        public static ServiceHost Host(int port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IKSoPcontWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/IKSoPcontWCF");
            host.Open();
            return host;
        }
    }
}
