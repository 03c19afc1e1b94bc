// Stand-in for the real application server, which can't be had here: a plain WCF service over one
// in-memory SQLite database that lets KNmOcofiBD run. Every answer is computed from what the caller sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmOcofiBD.ServiceReference;
using Mono.Data.Sqlite;

namespace AppServer
{
    /// <summary>Hosts the stand-in at net.tcp://localhost:port/ until disposed.</summary>
    public class Host : IDisposable
    {
        readonly ServiceHost host = new ServiceHost(typeof(Service));

        public Host(int port, string password)
        {
            Service.Password = password;
            host.AddServiceEndpoint(typeof(IAppServerWcf), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/");
            host.Open();
        }

        public void Dispose()
        {
            host.Abort();
        }

        static void Main(string[] args)
        {
            using (new Host(int.Parse(args[0]), args[1]))
            {
                Console.WriteLine("Stand-in application server at net.tcp://localhost:" + args[0] + "/");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }

    /// <summary>One instance a session; all sessions share one database. Errors go back as faults with their text.</summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Service : IAppServerWcf
    {
        internal static string Password;
        static readonly SqliteConnection Db = Open();
        string user, company;

        static SqliteConnection Open()
        {
            var db = new SqliteConnection("Data Source=:memory:");
            db.Open();
            using (var cmd = db.CreateCommand())
            {
                cmd.CommandText = "CREATE TABLE SALIDAS (PROGRAMA TEXT, USUARIO TEXT, FECHA TEXT);" +
                    "CREATE TABLE PROGRAMAS (CODIGO TEXT, RUTA TEXT); CREATE TABLE RMT (DATOS TEXT)";
                cmd.ExecuteNonQuery();
            }
            return db;
        }

        /// <summary>Runs a call of a logged-in session, one at a time.</summary>
        T Do<T>(Func<T> call)
        {
            if (user == null)
                throw new FaultException("Login required");
            lock (Db)
                return call();
        }

        /// <summary>A command for sql whose ? parameters take the first values; the rest are ignored.</summary>
        static SqliteCommand Command(string sql, IEnumerable<object> values)
        {
            var cmd = new SqliteCommand(sql, Db);
            foreach (var value in (values ?? new object[0]).Take(sql.Count(c => c == '?')))
                cmd.Parameters.Add(new SqliteParameter { Value = value });
            return cmd;
        }

        static int Execute(string sql, IEnumerable<object> values)
        {
            using (var cmd = Command(sql, values))
                return cmd.ExecuteNonQuery();
        }

        static string Text(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>A record set: the column names, then at most count rows (-1: all), a line each, fields split by a tab.</summary>
        static string Records(string sql, IEnumerable<object> values, int count, out int sent, Func<object[], bool> keep = null)
        {
            using (var cmd = Command(sql, values))
            using (var reader = cmd.ExecuteReader())
                return Records(reader, count, out sent, keep);
        }

        static string Records(SqliteDataReader reader, int count, out int sent, Func<object[], bool> keep = null)
        {
            var lines = new List<string> { string.Join("\t", Enumerable.Range(0, reader.FieldCount).Select(reader.GetName)) };
            while ((count < 0 || lines.Count <= count) && reader.Read())
            {
                var row = new object[reader.FieldCount];
                reader.GetValues(row);
                if (keep == null || keep(row))
                    lines.Add(string.Join("\t", row.Select(Text)));
            }
            sent = lines.Count - 1;
            return string.Join("\n", lines);
        }

        static string SelectAll(string provider)
        {
            return "SELECT * FROM " + provider;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (pDataIN.Length > 1 && Text(pDataIN[1]) == Password)
            {
                user = Text(pDataIN[0]);
                pDataOUT = new object[] { user, DateTime.Now };
                pStError = "";
                return 0;
            }
            pDataOUT = new object[0];
            pStError = "Usuario o clave incorrectos";
            return 1;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Do(() => company = Text(pDataIN[0]));
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            object[] salida = null;
            string error = "";
            var resultado = Do(() =>
            {
                try
                {
                    int sent;
                    using (var cmd = Command(Text(pDataIN[0]), pDataIN.Skip(1)))
                    using (var reader = cmd.ExecuteReader())
                        salida = new object[] { reader.FieldCount == 0 ? (object)reader.RecordsAffected : Records(reader, -1, out sent) };
                    return 0;
                }
                catch (SqliteException e)
                {
                    salida = new object[0];
                    error = e.Message;
                    return 1;
                }
            });
            pDataOUT = salida;
            pStError = error;
            return resultado;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            int sent = 0;
            var values = Params;
            var records = Do(() => Records(CommandText == "" ? SelectAll(ProviderName) : CommandText, values, Count, out sent));
            RecsOut = sent;
            return records;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            var lines = Text(Delta).Split('\n');
            var failed = new List<string>();
            Do(() =>
            {
                var insert = "INSERT INTO " + ProviderName + " (" + lines[0].Replace('\t', ',') + ") VALUES (" +
                    string.Join(",", lines[0].Split('\t').Select(c => "?")) + ")";
                foreach (var line in lines.Skip(1))
                {
                    try { Execute(insert, line.Split('\t')); }
                    catch (SqliteException) { failed.Add(line); }
                }
                return 0;
            });
            ErrorCount = failed.Count;
            return failed.Count == 0 ? null : lines[0] + "\n" + string.Join("\n", failed);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            var values = Params as object[] ?? new[] { Params };
            Do(() => Execute(CommandText, values));
        }

        public object AS_GetProviderNames()
        {
            int sent;
            return Do(() => Records("SELECT name FROM sqlite_master WHERE type = 'table'", null, -1, out sent).Substring("name\n".Length));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            int sent;
            return Do(() => Records(SelectAll(ProviderName), null, 0, out sent).Replace('\t', '\n'));
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            int sent;
            return Do(() => Records(SelectAll(ProviderName), null, -1, out sent, row => Text(row[0]) == Text(Row)));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Do(() => string.Join("\t", Data.Select(Text)));
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = Do(() => new object[] { user, company }.Concat(pDataIN).ToArray());
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return Do(() => DateTime.Now);
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Do(() => Execute("INSERT INTO SALIDAS VALUES (?, ?, ?)", new object[] { pStCodProg, user, DateTime.Now }));
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = Do(() => pArrPrograma.Select(codigo =>
            {
                using (var cmd = Command("SELECT RUTA FROM PROGRAMAS WHERE CODIGO = ?", new[] { codigo }))
                    return (object)Text(cmd.ExecuteScalar());
            }).ToArray());
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return Do(() =>
            {
                using (var cmd = Command("INSERT INTO RMT VALUES (?); SELECT last_insert_rowid()", new object[] { string.Join("\t", pDataIN.Select(Text)) }))
                    return Convert.ToInt32(cmd.ExecuteScalar());
            });
        }
    }
}
