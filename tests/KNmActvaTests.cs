using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmActvaBD;
using Xunit;

public class KNmActvaTests
{
    const string Expired = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
    /// <summary>
    /// Static initializers run in textual order, so Port is chosen before Server opens the shared
    /// host on it, and that host is never closed during the run.
    /// </summary>
    static readonly int Port = FreePort();
    static readonly ServiceHost Server = KNmActvaWCF.Service.Host(Port);

    /// <summary>
    /// Binds port 0 so the OS assigns a free loopback port, reads that port back and releases it so
    /// a service host can bind it next.
    /// </summary>
    static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    static KNmActva Connect(int port, string user = "ana")
    {
        KNmActva client = new KNmActva();
        client.Set_Appserver("localhost", port.ToString());
        if (user != null)
        {
            object dataOut; string error;
            Assert.Equal(0, client.ProgramLogin(new object[] { user, "clave" }, out dataOut, out error));
        }
        return client;
    }

    [Fact]
    public void ProgramLoginAnswersZeroAndTheUser()
    {
        KNmActva client = Connect(Port, null);
        object dataOut; string error;
        Assert.Equal(0, client.ProgramLogin(new object[] { "luis", "clave" }, out dataOut, out error));
        Assert.Equal(new object[] { "luis" }, dataOut);
        Assert.Equal("", error);
    }

    [Fact]
    public void ApplyUpdatesThenGetRecordsReturnsTheStoredRecords()
    {
        KNmActva client = Connect(Port);
        object owner = null, prms = new object[] { "p1" };
        int errors, recs;
        Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("Nomina", "fila1", 0, out errors, ref owner));
        client.AS_ApplyUpdates("Nomina", "fila2", 0, out errors, ref owner);
        // Count -1 takes every packet of the provider joined with newlines, so recs is 2. The next
        // call's Count of 1 keeps only the first packet.
        Assert.Equal("fila1\nfila2", client.AS_GetRecords("Nomina", -1, out recs, 0, "", ref prms, ref owner));
        Assert.Equal(2, recs);
        Assert.Equal("fila1", client.AS_GetRecords("Nomina", 1, out recs, 0, "", ref prms, ref owner));
        Assert.Equal(1, recs);
    }

    [Fact]
    public void MidasRequestsAnswerFromWhatWasSent()
    {
        KNmActva client = Connect(Port);
        object owner = null, prms = "a";
        int recs;
        client.AS_Execute("Cargos", "UPDATE cargos", ref prms, ref owner);
        prms = new object[] { "a", "b" };
        // Provider names are shared across sessions, hosts and tests, so only membership is
        // checked.
        Assert.Contains("Cargos", ((string)client.AS_GetProviderNames()).Split(','));
        Assert.Equal("UPDATE cargos", client.AS_RowRequest("Cargos", "UPDATE cargos", 0, ref owner));
        Assert.Null(client.AS_RowRequest("Cargos", "otra", 0, ref owner));
        Assert.Equal("Cargos,x,y", client.AS_DataRequest("Cargos", new object[] { "x", "y" }));
        client.AS_GetRecords("Cargos", -1, out recs, 0, null, ref prms, ref owner);
        Assert.Equal("", prms);
        Assert.Equal("a,b", client.AS_GetParams("Cargos", ref owner));
    }

    [Fact]
    public void GenericAfterAsignaEmpresaSendsUserAndCompanyThenTheItems()
    {
        KNmActva client = Connect(Port);
        object dataOut;
        client.AsignaEmpresa(new object[] { "E01" });
        // Generic answers the item count, 2, and dataOut holds the session's user and company
        // followed by the items.
        Assert.Equal(2, client.Generic(new object[] { "x", 5 }, out dataOut));
        Assert.Equal(new object[] { "ana", "E01", "x", 5 }, dataOut);
    }

    [Fact]
    public void ProgramOperationsAnswerFromWhatWasSent()
    {
        KNmActva client = Connect(Port);
        object dataOut; string error;
        // Client and server run on one machine, so the server time must lie within a minute of
        // local time.
        Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        client.ActualizarSalidas("NM001");
        client.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "q=1", "U", "ana", out dataOut);
        Assert.Equal(new object[] { "programas/NM001?q=1", "programas/NM002?q=1" }, dataOut);
        Assert.Equal(3, client.GenerarRMT(new object[] { 1, 2, 3 }));
        Assert.Equal(1, client.EjecutarSQL(new object[] { "SELECT 'programas'" }, out dataOut, out error));
        Assert.Equal(new object[] { "SELECT 'programas'", 1 }, dataOut);
        // Progreso answers 100 only for an id this same session has passed to Procesar, so it
        // reads 0 before the Procesar call and 100 after it.
        Assert.Equal(0, client.Progreso(new object[] { "P1" }, out dataOut, out error));
        Assert.Equal(1, client.Procesar(new object[] { "P1" }, out dataOut, out error));
        Assert.Equal(new object[] { "P1" }, dataOut);
        Assert.Equal(100, client.Progreso(new object[] { "P1" }, out dataOut, out error));
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        // Disposing a client that never connected must not throw. After a connected client is
        // disposed, its calls fail with COMException.
        new KNmActva().Dispose();
        KNmActva client = Connect(Port);
        client.Dispose();
        Assert.Throws<COMException>(() => client.GenerarRMT(new object[0]));
    }

    [Fact]
    public void ServerFaultsAndRefusedLoginsReachTheCaller()
    {
        KNmActva client = Connect(Port, null);
        object dataOut; string error;
        // A call before login faults on the server, and the fault text reaches the caller
        // unchanged as the COMException message.
        Assert.Equal("Sesion no iniciada", Assert.Throws<COMException>(() => client.GenerarRMT(new object[0])).Message);
        // An empty user name is refused with return 1 and an error text.
        Assert.Equal(1, client.ProgramLogin(new object[] { "", "" }, out dataOut, out error));
        Assert.NotEqual("", error);
    }

    [Fact]
    public void ArgumentsAreShapedForTheContract()
    {
        KNmActva client = Connect(Port);
        object owner = null, prms = DBNull.Value, dataOut; string error;
        int recs;
        client.AS_GetRecords("Vacio", -1, out recs, 0, null, ref prms, ref owner);
        // DBNull Params reach the server as a non-null array whose joined text is empty.
        Assert.Equal("", client.AS_GetParams("Vacio", ref owner));
        // DBNull as Data or pDataIN arrives as a one-element array holding an empty string, so the
        // join gives "Vacio," and Generic counts 1 item and echoes "". Company is null because
        // this session never called AsignaEmpresa.
        Assert.Equal("Vacio,", client.AS_DataRequest("Vacio", DBNull.Value));
        Assert.Equal(1, client.Generic(DBNull.Value, out dataOut));
        Assert.Equal(new object[] { "ana", null, "" }, dataOut);
        // A bare string where an object array is expected is rejected with COMException.
        Assert.Throws<COMException>(() => client.ProgramLogin("ana", out dataOut, out error));
        Assert.Throws<COMException>(() => client.EjecutarSQL("SELECT 1", out dataOut, out error));
    }

    [Fact]
    public void RetriedCallsReconnectAndReplayTheLogin()
    {
        // The test uses its own host so it can close and reopen it, and each reopen drops the
        // client's session.
        int port = FreePort();
        ServiceHost host = KNmActvaWCF.Service.Host(port);
        KNmActva client = Connect(port);
        object dataOut, owner = null, prms = DBNull.Value; string error;
        int recs;
        host.Close();
        host = KNmActvaWCF.Service.Host(port);
        Assert.Equal(0, client.Progreso(new object[] { "P9" }, out dataOut, out error));
        host.Close();
        host = KNmActvaWCF.Service.Host(port);
        // The same holds for the MIDAS calls. The new provider has no packets, so the answer is
        // empty.
        Assert.Equal("", client.AS_GetRecords("Reconexion", -1, out recs, 0, null, ref prms, ref owner));
        host.Close();
    }

    [Fact]
    public void DroppedSessionsOnCallsNotRetriedAnswerTheError()
    {
        int port = FreePort();
        ServiceHost host = KNmActvaWCF.Service.Host(port);
        KNmActva generic = Connect(port), login = Connect(port), procesar = Connect(port), apply = Connect(port), sql = Connect(port);
        object dataOut, owner = null; string error;
        int errors;
        // The host stays closed, so every call below loses its session, each on its own client
        // that logged in beforehand.
        host.Close();
        // A timed-out update or statement may already have run on the server, so it is not resent.
        Assert.EndsWith(Expired, Assert.Throws<COMException>(() => apply.AS_ApplyUpdates("Nomina", "fila", 0, out errors, ref owner)).Message);
        Assert.EndsWith(Expired, Assert.Throws<COMException>(() => sql.EjecutarSQL(new object[] { "DELETE caida" }, out dataOut, out error)).Message);
        // Generic reports the drop the same way, as a COMException whose message ends in the
        // inactivity text.
        Assert.EndsWith(Expired, Assert.Throws<COMException>(() => generic.Generic(new object[0], out dataOut)).Message);
        // ProgramLogin and Procesar report the drop through their results instead: return 0,
        // dataOut the integer 0 and a non-empty error. For ProgramLogin, 0 is also the success
        // code, so only the error text and dataOut tell the two cases apart.
        Assert.Equal(0, login.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
        Assert.Equal(0, dataOut);
        Assert.NotEqual("", error);
        Assert.Equal(0, procesar.Procesar(new object[] { "P1" }, out dataOut, out error));
        Assert.Equal(0, dataOut);
        Assert.NotEqual("", error);
    }
}
