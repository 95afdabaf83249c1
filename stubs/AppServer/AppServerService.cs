// Stand-in application server's service: a plain replacement for the real server's logic. Its data
// is one SQLite database in memory, shared by all sessions while the program runs; providers are
// its tables, and rows travel as text, a line per row with the values joined by tabs.
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using Mono.Data.Sqlite;
using KSoPcontBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IKSoPcontWCF
    {
        static readonly SqliteConnection Database = Open();
        string user;
        string company = "";

        static SqliteConnection Open()
        {
            SqliteConnection connection = new SqliteConnection("Data Source=:memory:");
            connection.Open();
            return connection;
        }

        /// <summary>Prints the call; any call of a session that has not logged in answers a fault.</summary>
        void Begin(string call)
        {
            Console.WriteLine(call + " (" + (user ?? "no login") + ")");
            if (user == null)
                throw new FaultException(call + ": the session has not logged in");
        }

        /// <summary>The SQL with values[first], values[first + 1]… bound as @p1, @p2…</summary>
        static SqliteCommand Command(string sql, IList<object> values, int first)
        {
            SqliteCommand command = new SqliteCommand(sql, Database);
            for (int i = first; values != null && i < values.Count; i++)
                command.Parameters.AddWithValue("@p" + (i - first + 1), values[i]);
            return command;
        }

        /// <summary>Runs the command; each row read, at most count when count > 0, as one text.</summary>
        static List<object> Rows(SqliteCommand command, int count)
        {
            List<object> rows = new List<object>();
            lock (Database)
                using (SqliteDataReader reader = command.ExecuteReader())
                    while ((count <= 0 || rows.Count < count) && reader.Read())
                    {
                        object[] values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        rows.Add(string.Join("\t", values));
                    }
            return rows;
        }

        static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin");
            object[] data = pDataIN ?? new object[0];
            string name = data.Length > 0 ? Convert.ToString(data[0]) : "";
            string password = data.Length > 1 ? Convert.ToString(data[1]) : "";
            if (name == "" || password == "")
            {
                pDataOUT = new object[0];
                pStError = "Login refused: a user and a password are needed";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Begin("AsignaEmpresa");
            company = Convert.ToString(pDataIN[0]);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Begin("Generic");
            List<object> output = new List<object> { user, company };
            output.AddRange(pDataIN);
            pDataOUT = output.ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Console.WriteLine("BuscarFechaServidor");
            return DateTime.Now;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Begin("EjecutarSQL");
            try
            {
                pDataOUT = Rows(Command(Convert.ToString(pDataIN[0]), pDataIN, 1), 0).ToArray();
                pStError = "";
                return 0;
            }
            catch (SqliteException e)
            {
                pDataOUT = new object[0];
                pStError = e.Message;
                return 1;
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Begin("ActualizarSalidas");
            Rows(Command("CREATE TABLE IF NOT EXISTS Salidas (CodProg TEXT, Usuario TEXT, Fecha TEXT)", null, 0), 0);
            Rows(Command("INSERT INTO Salidas VALUES (@p1, @p2, @p3)", new object[] { pStCodProg, user, DateTime.Now.ToString("s") }, 0), 0);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Begin("BuscarPathProgramaArreglo");
            pDataOUT = Array.ConvertAll(pArrPrograma, code => (object)Path.Combine(pStParams ?? "", Convert.ToString(code)));
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Begin("GenerarRMT");
            return pDataIN.Length;
        }

        public object AS_GetProviderNames()
        {
            Begin("AS_GetProviderNames");
            return string.Join("\t", Rows(Command("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name", null, 0), 0));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Begin("AS_GetParams");
            return string.Join("\t", Rows(Command("SELECT name FROM pragma_table_info(@p1)", new object[] { ProviderName }, 0), 0));
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Begin("AS_GetRecords");
            string sql = string.IsNullOrEmpty(CommandText) ? "SELECT * FROM " + Quote(ProviderName) : CommandText;
            List<object> rows = Rows(Command(sql, Params, 0), Count);
            RecsOut = rows.Count;
            return string.Join("\n", rows);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Begin("AS_ApplyUpdates");
            List<string> errors = new List<string>();
            foreach (string line in Convert.ToString(Delta).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] values = line.Split('\t');
                string marks = "@p1";
                for (int i = 2; i <= values.Length; i++)
                    marks += ", @p" + i;
                try
                {
                    Rows(Command("INSERT INTO " + Quote(ProviderName) + " VALUES (" + marks + ")", values, 0), 0);
                }
                catch (SqliteException e)
                {
                    errors.Add(e.Message);
                }
            }
            ErrorCount = errors.Count;
            return errors.Count == 0 ? null : string.Join("\n", errors);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Begin("AS_Execute");
            Rows(Command(CommandText, new object[] { Params }, 0), 0);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Begin("AS_RowRequest");
            object key = Rows(Command("SELECT name FROM pragma_table_info(@p1) WHERE cid = 0", new object[] { ProviderName }, 0), 1)[0];
            List<object> rows = Rows(Command("SELECT * FROM " + Quote(ProviderName) + " WHERE " + Quote((string)key) + " = @p1", new object[] { Row }, 0), 1);
            return rows.Count > 0 ? rows[0] : null;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Begin("AS_DataRequest");
            return string.Join("\t", Data);
        }
    }
}
