// Does a COM caller's part: mono Example.exe HOST PORT USER
using System;
using KNmActvaBD;

class Program
{
    /// <summary>
    /// Reads host, port and user name from args[0] to args[2] by position.
    /// </summary>
    static void Main(string[] args)
    {
        KNmActva server = new KNmActva();
        // Every call below follows Set_Appserver, as in the tests' Connect helper.
        server.Set_Appserver(args[0], args[1]);
        object dataOut, ownerData = null, records;
        string error;
        int login = server.ProgramLogin(new object[] { args[2], "" }, out dataOut, out error);
        Console.WriteLine("ProgramLogin: " + login + " " + string.Join(",", (object[])dataOut) + " " + error);
        server.AsignaEmpresa(new object[] { "EMPRESA01" });
        server.Generic(new object[] { "a", "b" }, out dataOut);
        Console.WriteLine("Generic: " + string.Join(",", (object[])dataOut));
        Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
        server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error);
        Console.WriteLine("EjecutarSQL: " + string.Join(",", (object[])dataOut) + " " + error);
        int errorCount, recsOut;
        server.AS_ApplyUpdates("Clientes", args[2] + " packet", 0, out errorCount, ref ownerData);
        // With DBNull.Value as Params, the tests show AS_GetParams answering an empty string.
        object prms = DBNull.Value;
        records = server.AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref prms, ref ownerData);
        Console.WriteLine("AS_GetRecords: " + recsOut + " records\n" + records);
        server.Dispose();
    }
}
