using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using AppServer;
using KNmOcofiBD;
using Xunit;

public class KNmOcofiTests : IDisposable
{
    const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
    readonly int port = FreePort();
    readonly KNmOcofi cliente = new KNmOcofi();
    /// <summary>
    /// Not readonly because RestartServer replaces it.
    /// </summary>
    Host servidor;

    public KNmOcofiTests()
    {
        servidor = new Host(port, "clave");
        cliente.Set_Appserver("localhost", port.ToString());
    }

    public void Dispose()
    {
        cliente.Dispose();
        servidor.Dispose();
    }

    /// <summary>
    /// Binding to port 0 lets the system choose an unused loopback port, and stopping the listener
    /// frees that number for the Host.
    /// </summary>
    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    object[] Login()
    {
        object salida;
        string error;
        Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
        Assert.Equal("", error);
        return (object[])salida;
    }

    /// <summary>
    /// Returns the first output item: the changed row count for a statement, or for a query the
    /// column names and then the rows, with tab-separated fields and newline-separated lines.
    /// </summary>
    object Sql(params object[] entrada)
    {
        object salida;
        string error;
        Assert.Equal(0, cliente.EjecutarSQL(entrada, out salida, out error));
        return ((object[])salida)[0];
    }

    /// <summary>
    /// parametros is ref because the client writes a value back into it, which the tests check.
    /// </summary>
    string Records(string provider, int count, string commandText, ref object parametros, out int enviados)
    {
        object propietario = null;
        return (string)cliente.AS_GetRecords(provider, count, out enviados, 0, commandText, ref parametros, ref propietario);
    }

    /// <summary>
    /// Keeps the port and the shared database but drops the client's connection and the server's
    /// per-session login, so the client is left with a dead channel to a server that knows no user.
    /// </summary>
    void RestartServer()
    {
        servidor.Dispose();
        servidor = new Host(port, "clave");
    }

    [Fact]
    public void ConnectsAndLogsIn()
    {
        // A repeated setup releases the previous channel's connection.
        cliente.Set_Appserver("localhost", port.ToString());
        // Only the client's end of the loopback pair has the server port as its remote port, so a
        // count of 1 means one live connection, open right after setup and before any call.
        Assert.Equal(1, IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections()
            .Count(c => c.RemoteEndPoint.Port == port && c.State == TcpState.Established));
        var sesion = Login();
        Assert.Equal("ana", sesion[0]);
        Assert.IsType<DateTime>(sesion[1]);
    }

    [Fact]
    public void RejectedLoginReturnsOneWithTheServersText()
    {
        object salida;
        string error;
        Assert.Equal(1, cliente.ProgramLogin(new object[] { "ana", "otra" }, out salida, out error));
        Assert.Equal("Usuario o clave incorrectos", error);
    }

    [Fact]
    public void LoginOnADroppedConnectionReturnsZeroWithTheText()
    {
        Login();
        servidor.Dispose();
        object salida;
        string error;
        // With the server gone, the login comes back as 0 with an output of 0 rather than the
        // rejection code 1, so callers must also check the error text.
        Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
        Assert.Equal(0, salida);
        Assert.NotEmpty(error);
    }

    [Fact]
    public void CompanyAndGenericReachTheSession()
    {
        Login();
        cliente.AsignaEmpresa(new object[] { "01" });
        object salida;
        Assert.Equal(2, cliente.Generic(new object[] { "a", 5 }, out salida));
        Assert.Equal(new object[] { "ana", "01", "a", 5 }, (object[])salida);
        // DBNull is sent as one empty item.
        Assert.Equal(1, cliente.Generic(DBNull.Value, out salida));
        Assert.Equal(new object[] { "ana", "01", "" }, (object[])salida);
    }

    [Fact]
    public void EjecutarSqlRunsStatementsAndQueriesWithParameters()
    {
        Login();
        Sql("CREATE TABLE SQL1 (ID INTEGER, NOMBRE TEXT)");
        // Inserting one row reports 1 changed row, and the SELECT that follows binds 7 to its ?.
        Assert.Equal(1, Sql("INSERT INTO SQL1 VALUES (?, ?)", 7, "Ana"));
        Assert.Equal("ID\tNOMBRE\n7\tAna", Sql("SELECT * FROM SQL1 WHERE ID = ?", 7));
        object salida;
        string error;
        // A SQL error comes back as code 1 with SQLite's message instead of being thrown.
        Assert.Equal(1, cliente.EjecutarSQL(new object[] { "SELECT * FROM NINGUNA" }, out salida, out error));
        Assert.Contains("no such table", error);
    }

    [Fact]
    public void GetRecordsConvertsItsArguments()
    {
        Login();
        Sql("CREATE TABLE REC1 (ID INTEGER)");
        Sql("INSERT INTO REC1 VALUES (1), (2), (3)");
        int enviados;
        // Null CommandText and DBNull Params: the whole provider, at most Count rows.
        object parametros = DBNull.Value;
        // With Count 2 the server stops after two rows, giving the header plus rows 1 and 2, and
        // enviados counts only the rows.
        Assert.Equal("ID\n1\n2", Records("REC1", 2, null, ref parametros, out enviados));
        Assert.Equal(2, enviados);
        // The client writes an empty string back into parametros.
        Assert.Equal("", parametros);
        // A scalar is wrapped as the one parameter; an array is sent as is.
        parametros = 2;
        Assert.Equal("ID\n2\n3", Records("REC1", -1, "SELECT * FROM REC1 WHERE ID >= ?", ref parametros, out enviados));
        Assert.Equal("", parametros);
        parametros = new object[] { 1, 3 };
        Assert.Equal("ID\n1\n3", Records("REC1", -1, "SELECT * FROM REC1 WHERE ID IN (?, ?)", ref parametros, out enviados));
    }

    [Fact]
    public void ApplyUpdatesWithNoErrorsReturnsDBNull()
    {
        Login();
        Sql("CREATE TABLE UPD1 (ID INTEGER PRIMARY KEY, NOMBRE TEXT)");
        int errores;
        object propietario = null;
        // When no row fails, the server returns null and the client hands it back as DBNull.
        Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("UPD1", "ID\tNOMBRE\n1\tAna\n2\tLuis", 0, out errores, ref propietario));
        Assert.Equal(0, errores);
        Assert.Equal("ID\n1\n2", Sql("SELECT ID FROM UPD1"));
        // Row 1 clashes with the existing primary key 1 and comes back under the header, while row
        // 3 is inserted, so one error is counted.
        Assert.Equal("ID\tNOMBRE\n1\tEva", cliente.AS_ApplyUpdates("UPD1", "ID\tNOMBRE\n1\tEva\n3\tEli", 0, out errores, ref propietario));
        Assert.Equal(1, errores);
    }

    [Fact]
    public void ExecuteRunsAProviderCommand()
    {
        Login();
        Sql("CREATE TABLE EXE1 (ID INTEGER)");
        object parametros = 9, propietario = null;
        // The scalar 9 is sent as the command's one parameter.
        cliente.AS_Execute("EXE1", "INSERT INTO EXE1 VALUES (?)", ref parametros, ref propietario);
        Assert.Equal("ID\n9", Sql("SELECT * FROM EXE1"));
    }

    [Fact]
    public void ProviderLookUps()
    {
        Login();
        Sql("CREATE TABLE LOOK1 (ID INTEGER, NOMBRE TEXT)");
        Sql("INSERT INTO LOOK1 VALUES (1, 'Ana'), (2, 'Luis')");
        object propietario = null;
        Assert.Contains("LOOK1", ((string)cliente.AS_GetProviderNames()).Split('\n'));
        // GetParams gives the column names one to a line, and RowRequest keeps the rows whose
        // first column equals the value given, here ID 2.
        Assert.Equal("ID\nNOMBRE", cliente.AS_GetParams("LOOK1", ref propietario));
        Assert.Equal("ID\tNOMBRE\n2\tLuis", cliente.AS_RowRequest("LOOK1", 2, 0, ref propietario));
        Assert.Equal("a\t1", cliente.AS_DataRequest("LOOK1", new object[] { "a", 1 }));
        // DBNull is sent as one empty item.
        Assert.Equal("", cliente.AS_DataRequest("LOOK1", DBNull.Value));
    }

    [Fact]
    public void ServerDateExitsProgramPathsAndRmt()
    {
        Login();
        // Client and server share one clock here, so a minute either way is enough slack.
        Assert.InRange(cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        cliente.ActualizarSalidas("PRG1");
        Assert.Equal("USUARIO\nana", Sql("SELECT USUARIO FROM SALIDAS WHERE PROGRAMA = 'PRG1'"));
        Sql("INSERT INTO PROGRAMAS VALUES ('P1', 'C:\\p1.exe')");
        object rutas;
        cliente.BuscarPathProgramaArreglo(new object[] { "P1", "P9" }, "", "", "ana", out rutas);
        // A code with no row in PROGRAMAS gives an empty path rather than null.
        Assert.Equal(new object[] { "C:\\p1.exe", "" }, (object[])rutas);
        var fila = cliente.GenerarRMT(new object[] { "x", 2 });
        // GenerarRMT returns the new row's rowid, and the row stores the values joined by tabs.
        Assert.Equal("DATOS\nx\t2", Sql("SELECT DATOS FROM RMT WHERE rowid = ?", fila));
    }

    [Fact]
    public void ServerFaultsReachTheCallerWithTheirText()
    {
        // Before login the server faults with Login required, and the client rethrows that fault
        // as a COMException with the same message.
        Assert.Equal("Login required", Assert.Throws<COMException>(() => cliente.BuscarFechaServidor()).Message);
        Login();
        object parametros = DBNull.Value;
        int enviados;
        Assert.Contains("no such table", Assert.Throws<COMException>(() => Records("NINGUNA", -1, "", ref parametros, out enviados)).Message);
    }

    [Fact]
    public void ReconnectReplaysTheLoginAndRetries()
    {
        Login();
        RestartServer();
        // The test expects the client, whose first try fails on the dead channel, to log in again
        // with the earlier credentials and repeat the query.
        Assert.Equal("X\n1", Sql("SELECT 1 AS X"));
    }

    [Fact]
    public void MemberWithoutRetryReportsInactivity()
    {
        Login();
        RestartServer();
        object salida;
        // Generic is expected not to retry, so the failure reaches the caller with the inactivity
        // text at the end of its message.
        Assert.EndsWith(Inactividad, Assert.Throws<COMException>(() => cliente.Generic(new object[0], out salida)).Message);
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        Login();
        // The fixture's Dispose disposes the client again afterwards, so a second Dispose must not
        // throw.
        cliente.Dispose();
        Assert.Throws<COMException>(() => cliente.BuscarFechaServidor());
    }
}
