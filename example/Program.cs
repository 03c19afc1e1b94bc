/*
 * Runs one client session against the server named on the command line. It connects, logs in,
 * assigns company 01, creates and fills a table with EjecutarSQL, reads the table back with
 * AS_GetRecords and prints the server's date.
 */
using System;
using KNmOcofiBD;

// Does a client program's part: mono example.exe HOST PORT USER PASSWORD
class Program
{
    static int Main(string[] args)
    {
        using (var servidor = new KNmOcofi())
        {
            servidor.Set_Appserver(args[0], args[1]);
            object sesion;
            string error;
            var login = servidor.ProgramLogin(new object[] { args[2], args[3] }, out sesion, out error);
            // A rejected login returns 1, but a dropped connection returns 0 with text in error,
            // so both are checked.
            if (login == 1 || error != "")
            {
                Console.WriteLine("Login failed: " + error);
                return 1;
            }
            Console.WriteLine("Logged in: " + string.Join(", ", (object[])sesion));

            servidor.AsignaEmpresa(new object[] { "01" });
            object salida;
            servidor.EjecutarSQL(new object[] { "CREATE TABLE IF NOT EXISTS EJEMPLO (ID INTEGER, NOMBRE TEXT)" }, out salida, out error);
            servidor.EjecutarSQL(new object[] { "INSERT INTO EJEMPLO VALUES (?, ?)", 1, "Ana" }, out salida, out error);
            Console.WriteLine("EjecutarSQL INSERT: rows changed " + ((object[])salida)[0]);

            int registros;
            object parametros = DBNull.Value, propietario = null;
            // A null command text reads the whole table, and DBNull parameters send none.
            var datos = servidor.AS_GetRecords("EJEMPLO", -1, out registros, 0, null, ref parametros, ref propietario);
            Console.WriteLine("AS_GetRecords EJEMPLO: " + registros + " rows\n" + datos);

            Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());
        }
        return 0;
    }
}
