/*
 * Each test builds a new KSoPcont and points it at the AppServer service, hosted in this process
 * on a free localhost port, and Dispose aborts that host. The helpers LogIn, Sql, Restart and
 * LostReply drive the session, run SQL and drop connections. Tables live in one static in-memory
 * SQLite database that is shared by every host and test in the process, so each test uses its own
 * table name.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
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
        /// <summary>
        /// Kept so that Restart can reopen the host on the same port, where the client channel
        /// still points.
        /// </summary>
        readonly int port;
        /// <summary>
        /// Not readonly, because Restart replaces it.
        /// </summary>
        ServiceHost host;
        readonly KSoPcont server = new KSoPcont();
        object dataOut;
        string error;
        object ownerData;

        public KSoPcontTests()
        {
            // Port 0 lets the system pick a free port. The listener is stopped at once so the host
            // can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The host must be open before any test calls through the server.
            host = AppServer.Program.Host(port);
            server.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            // Abort ends the host at once, without waiting for open sessions to close.
            host.Abort();
        }

        void LogIn()
        {
            // Both values are non-empty, so the service answers 0 and sets the session's user,
            // which every later call except BuscarFechaServidor needs.
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
        }

        object[] Sql(string sql, params object[] values)
        {
            // The SQL comes first and the values follow. The service binds input[1], input[2]… as
            // @p1, @p2…
            object[] input = new object[values.Length + 1];
            input[0] = sql;
            values.CopyTo(input, 1);
            // Asserting 0 makes a SQL error fail the test at this line. The rows come back as
            // tab-joined texts, one per row.
            Assert.Equal(0, server.EjecutarSQL(input, out dataOut, out error));
            return (object[])dataOut;
        }

        /// <summary>Drops every open connection: the server goes away and comes back on the same port.</summary>
        void Restart()
        {
            // Closing drops the server session and its login. A later call that needs a login
            // passes only if the caller logs in again.
            host.Close();
            host = AppServer.Program.Host(port);
        }

        /// <summary>
        /// Drops the connection of the next call that the server prints starting with Call; the
        /// server still runs that call, but its reply is lost.
        /// </summary>
        class LostReply : StringWriter
        {
            /// <summary>
            /// Cleared on the first match, so only one reply is lost.
            /// </summary>
            public string Call;

            /// <summary>
            /// The service prints through Console.WriteLine(string) in Begin before it runs the
            /// call. Other writes are not overridden.
            /// </summary>
            public override void WriteLine(string value)
            {
                if (Call != null && value.StartsWith(Call))
                {
                    Call = null;
                    // This runs on the service's thread for that call, so OperationContext.Current
                    // is that call's context. The call goes on to run after the abort, but its
                    // reply can't be sent.
                    OperationContext.Current.Channel.Abort();
                }
            }
        }

        [Fact]
        public void ProgramLogin_returns_the_server_answer_and_Dispose_closes_the_channel()
        {
            LogIn();
            // On success the service answers with the user name alone.
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);

            // An empty password is refused with 1 and the reason in error.
            Assert.Equal(1, server.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
            Assert.Equal("Login refused: a user and a password are needed", error);

            server.Dispose();
            // After Dispose, a call fails with a COMException whose message names the
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => server.BuscarFechaServidor()).Message);
        }

        [Fact]
        public void Retried_calls_log_in_again_after_the_connection_drops()
        {
            LogIn();
            Sql("CREATE TABLE Reconexion (Id INTEGER, Nombre TEXT)");
            Sql("INSERT INTO Reconexion VALUES (1, 'Uno')");

            Restart();
            int recsOut;
            object pars = DBNull.Value;
            // Count 0 asks for all rows. This read works only if the session is logged in again
            // after the restart.
            Assert.Equal("1\tUno", server.AS_GetRecords("Reconexion", 0, out recsOut, 0, "", ref pars, ref ownerData));

            // A change is not sent again, as it may have reached the server: the caller is told, and
            // the next call runs in the new session.
            LostReply lostReply = new LostReply();
            TextWriter output = Console.Out;
            // Console.Out is process-wide, so the hosted service's prints go to lostReply. It is
            // restored in finally so that later tests print normally.
            Console.SetOut(lostReply);
            try
            {
                lostReply.Call = "EjecutarSQL";
                // The insert runs on the server, but its reply is lost, and the caller gets the
                // timeout text.
                Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => server.EjecutarSQL(new object[] { "INSERT INTO Reconexion VALUES (2, 'Dos')" }, out dataOut, out error)).Message);
                lostReply.Call = "AS_ApplyUpdates";
                int errorCount;
                // MaxErrors -1 here, and the lost reply again ends in a COMException.
                Assert.Throws<COMException>(() => server.AS_ApplyUpdates("Reconexion", "3\tTres", -1, out errorCount, ref ownerData));
            }
            finally
            {
                Console.SetOut(output);
            }
            // Rows 2 and 3 appear once each, which proves the lost calls ran once and were not
            // sent again. This read runs in the new session.
            Assert.Equal(new object[] { "1\tUno", "2\tDos", "3\tTres" }, Sql("SELECT * FROM Reconexion"));
        }

        [Fact]
        public void Provider_reads_send_the_caller_values_and_return_the_rows()
        {
            LogIn();
            Sql("CREATE TABLE Lectura (Id INTEGER, Nombre TEXT)");
            Sql("INSERT INTO Lectura VALUES (1, 'Uno'), (2, 'Dos')");

            int recsOut;
            object pars = DBNull.Value;
            // A null command text reads the whole table, as an empty one does. Rows are joined by
            // a newline and values by a tab.
            Assert.Equal("1\tUno\n2\tDos", server.AS_GetRecords("Lectura", 0, out recsOut, 0, null, ref pars, ref ownerData));
            Assert.Equal(2, recsOut);
            // The ref Params comes back as an empty string.
            Assert.Equal("", pars);

            pars = 2;
            // A single value in pars is bound as @p1, so Id 2 selects "Dos".
            Assert.Equal("Dos", server.AS_GetRecords("Lectura", 0, out recsOut, 0, "SELECT Nombre FROM Lectura WHERE Id = @p1", ref pars, ref ownerData));
            Assert.Equal("", pars);

            // Contains rather than Equal, because the shared database also lists other tests'
            // tables.
            Assert.Contains("Lectura", ((string)server.AS_GetProviderNames()).Split('\t'));
            // Column names, in column order.
            Assert.Equal("Id\tNombre", server.AS_GetParams("Lectura", ref ownerData));
            // The row is matched on the first column (cid 0), here Id = 2.
            Assert.Equal("2\tDos", server.AS_RowRequest("Lectura", 2, 0, ref ownerData));
            Assert.Equal("a\tb", server.AS_DataRequest("Lectura", new object[] { "a", "b" }));
            // DBNull arrives as no items, which join to an empty text.
            Assert.Equal("", server.AS_DataRequest("Lectura", DBNull.Value));
        }

        [Fact]
        public void Provider_writes_apply_updates_and_execute()
        {
            LogIn();
            // The primary key makes a second row with Id 1 fail.
            Sql("CREATE TABLE Escritura (Id INTEGER PRIMARY KEY, Nombre TEXT)");

            int errorCount;
            // With no errors the service returns null, which reaches the caller as DBNull.Value.
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("Escritura", "1\tUno\n2\tDos", -1, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            // The duplicate key gives SQLite's message as a string and a count of 1.
            Assert.IsType<string>(server.AS_ApplyUpdates("Escritura", "1\tOtro", -1, out errorCount, ref ownerData));
            Assert.Equal(1, errorCount);

            object pars = 1;
            // The single value in pars is bound as @p1 and deletes Id 1.
            server.AS_Execute("Escritura", "DELETE FROM Escritura WHERE Id = @p1", ref pars, ref ownerData);
            Assert.Equal(new object[] { "2\tDos" }, Sql("SELECT * FROM Escritura"));
        }

        [Fact]
        public void EjecutarSQL_returns_the_rows_or_the_error_text()
        {
            LogIn();
            Sql("CREATE TABLE Consulta (Id INTEGER, Nombre TEXT)");
            Sql("INSERT INTO Consulta VALUES (@p1, @p2)", 7, "Siete");
            Assert.Equal(new object[] { "7\tSiete" }, Sql("SELECT * FROM Consulta WHERE Id = @p1", 7));

            // A misspelled SELECT answers 1 with SQLite's message in error, with no exception.
            Assert.Equal(1, server.EjecutarSQL(new object[] { "SELEC Nombre FROM Consulta" }, out dataOut, out error));
            Assert.Contains("syntax error", error);
        }

        [Fact]
        public void Generic_sends_the_items_or_one_empty_item_for_DBNull()
        {
            LogIn();
            // The result is the item count. The output is the user, then the company (empty until
            // AsignaEmpresa), then the items.
            Assert.Equal(2, server.Generic(new object[] { "x", "y" }, out dataOut));
            Assert.Equal(new object[] { "ana", "", "x", "y" }, (object[])dataOut);

            // DBNull is sent as one empty item, so the count is 1.
            Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "ana", "", "" }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_returns_the_server_date()
        {
            // A one-minute window either side, because the server shares this machine's clock. No
            // login is needed, as this call skips the login check.
            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void Program_calls_reach_the_server_session()
        {
            LogIn();
            // Each code is joined to the folder with Path.Combine.
            server.BuscarPathProgramaArreglo(new object[] { "NOM01", "NOM02" }, "programas", "U", "ana", out dataOut);
            Assert.Equal(new object[] { "programas/NOM01", "programas/NOM02" }, (object[])dataOut);

            server.ActualizarSalidas("NOM01");
            // Fecha is left out because it holds the time of the call.
            Assert.Equal(new object[] { "NOM01\tana" }, Sql("SELECT CodProg, Usuario FROM Salidas WHERE CodProg = @p1", "NOM01"));

            Assert.Equal(3, server.GenerarRMT(new object[] { "a", "b", "c" }));

            server.AsignaEmpresa(new object[] { "EMP01" });
            server.Generic(new object[0], out dataOut);
            // The company is kept per session and comes back as the second item of Generic's
            // output.
            Assert.Equal("EMP01", ((object[])dataOut)[1]);
        }

        [Fact]
        public void Server_faults_and_timeouts_reach_the_caller_as_COMException()
        {
            // The service's fault text for a call without login reaches the caller unchanged as
            // the COMException message.
            Assert.Equal("AS_GetProviderNames: the session has not logged in", Assert.Throws<COMException>(() => server.AS_GetProviderNames()).Message);

            LogIn();
            host.Close();
            // With the host closed and not reopened, the call ends in the timeout text.
            Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => server.BuscarFechaServidor()).Message);
        }
    }
}
