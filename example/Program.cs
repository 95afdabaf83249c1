// The desktop caller's part, without COM: creates KSoPcont, logs in, writes two rows and reads them back.
// Usage: Example.exe host port user password
using System;
using KSoPcontBD;

namespace Example
{
    static class Program
    {
        static void Main(string[] args)
        {
            KSoPcont server = new KSoPcont();
            // Host and port go in as the texts given on the command line.
            server.Set_Appserver(args[0], args[1]);

            object dataOut;
            string error;
            // The first two arguments after host and port are sent as user and password. Any
            // result but 0 ends the program before the table work.
            int login = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + login + " " + error);
            if (login != 0)
                return;

            // Dropping first lets a repeated run start from an empty table. The results of these
            // two calls are not printed.
            server.EjecutarSQL(new object[] { "DROP TABLE IF EXISTS Ejemplo" }, out dataOut, out error);
            server.EjecutarSQL(new object[] { "CREATE TABLE Ejemplo (Codigo INTEGER, Nombre TEXT)" }, out dataOut, out error);
            // The values after the SQL text fill @p1 and @p2 in order.
            Console.WriteLine("EjecutarSQL: " + server.EjecutarSQL(new object[] { "INSERT INTO Ejemplo VALUES (@p1, @p2)", 1, "Uno" }, out dataOut, out error) + " " + error);
            Console.WriteLine("EjecutarSQL: " + server.EjecutarSQL(new object[] { "INSERT INTO Ejemplo VALUES (@p1, @p2)", 2, "Dos" }, out dataOut, out error) + " " + error);

            int recsOut;
            // DBNull.Value passes no parameters. The call may replace pars through ref.
            object pars = DBNull.Value;
            object ownerData = null;
            // Count 0 asks for every row, and an empty command text reads the whole table named by
            // the provider.
            Console.WriteLine("AS_GetRecords:\n" + server.AS_GetRecords("Ejemplo", 0, out recsOut, 0, "", ref pars, ref ownerData));
            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
            server.Dispose();
        }
    }
}
