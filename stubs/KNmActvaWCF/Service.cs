// Stand-in for the application server, which can't be had here: a small service on Mono's WCF
// that answers every operation of IKNmActvaWCF from its arguments and the session.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmActvaBD.ServiceReference;

namespace KNmActvaWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Service : IKNmActvaWCF
    {
        // MIDAS providers: provider name to its packets, and the Params last sent by AS_GetRecords.
        static readonly Dictionary<string, List<string>> Providers = new Dictionary<string, List<string>>();
        static readonly Dictionary<string, object[]> LastParams = new Dictionary<string, object[]>();
        static readonly Dictionary<string, int> Runs = new Dictionary<string, int>();

        string user, company;
        readonly HashSet<string> done = new HashSet<string>();

        public static void Main(string[] args)
        {
            Host(int.Parse(args[0]));
            Console.WriteLine("KNmActvaWCF stand-in listening on net.tcp://localhost:" + args[0] + "/KNmActvaWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Host(int port)
        {
            ServiceHost host = new ServiceHost(typeof(Service));
            host.AddServiceEndpoint(typeof(IKNmActvaWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KNmActvaWCF");
            host.Open();
            return host;
        }

        void Call(string operation, bool needsLogin = true)
        {
            Console.WriteLine(operation + " user=" + user);
            if (needsLogin && user == null)
                throw new FaultException("Sesion no iniciada");
        }

        static List<string> Packets(string provider)
        {
            List<string> packets;
            if (!Providers.TryGetValue(provider, out packets))
                Providers[provider] = packets = new List<string>();
            return packets;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates");
            lock (Providers) Packets(ProviderName).Add(Convert.ToString(Delta));
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords");
            lock (Providers)
            {
                LastParams[ProviderName] = Params;
                List<string> packets = Packets(ProviderName);
                string[] records = (Count < 0 ? packets : packets.Take(Count)).ToArray();
                RecsOut = records.Length;
                return string.Join("\n", records);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest");
            return string.Join(",", new object[] { ProviderName }.Concat(Data));
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            lock (Providers) return string.Join(",", Providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams");
            object[] sent;
            lock (Providers) LastParams.TryGetValue(ProviderName, out sent);
            return sent == null ? null : string.Join(",", sent);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest");
            lock (Providers) return Packets(ProviderName).FirstOrDefault(p => p == Convert.ToString(Row));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute");
            lock (Providers) Packets(ProviderName).Add(CommandText);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("ProgramLogin", false);
            string name = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            pDataOUT = new object[0];
            if (name == "")
            {
                pStError = "Usuario no informado";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic");
            pDataOUT = new object[] { user, company }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor", false);
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas");
            Console.WriteLine(user + " left program " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo");
            pDataOUT = pArrPrograma.Select(p => (object)("programas/" + p + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT");
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa");
            company = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL");
            string statement = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[0];
            if (statement == "")
            {
                pStError = "Sentencia vacia";
                return 0;
            }
            int runs;
            lock (Runs) Runs[statement] = runs = (Runs.ContainsKey(statement) ? Runs[statement] : 0) + 1;
            pDataOUT = new object[] { statement, runs };
            pStError = "";
            return 1;
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Call("Procesar");
            done.Add(Convert.ToString(pDataIn[0]));
            pDataOut = new object[] { pDataIn[0] };
            pStError = "";
            return 1;
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Call("Progreso");
            pDataOut = new object[] { pDataIn[0] };
            pStError = "";
            return done.Contains(Convert.ToString(pDataIn[0])) ? 100 : 0;
        }
    }
}
