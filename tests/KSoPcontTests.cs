using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using KSoPcontBD;
using Xunit;

namespace KSoPcontBD.Tests
{
    /// <summary>
    /// Each test calls KSoPcont as the desktop caller does, against the stand-in application server
    /// hosted in this process on a free localhost port.
    /// </summary>
    public class KSoPcontTests : IDisposable
    {
        readonly int port;
        ServiceHost host;
        readonly KSoPcont server = new KSoPcont();
        object dataOut;
        string error;

        public KSoPcontTests()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = AppServer.Program.Host(port);
            server.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            host.Abort();
        }

        [Fact]
        public void ProgramLogin_returns_the_server_answer()
        {
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);

            Assert.Equal(1, server.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
            Assert.Contains("password", error);
        }
    }
}
