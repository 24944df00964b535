/*
 * Exposes a remote WCF session service to COM clients. Each forwarding method, for the Midas
 * provider calls and the named operations alike, turns COM variants into object arrays, calls the
 * same operation on the proxy in com, and wraps most failures in COMException. Set_Appserver must
 * run first to build the channel, and ProgramLogin next, since its input is kept in g_data_in. On
 * a broken channel several methods call InicializaServer, which rebuilds the channel from the
 * saved host and port, replays that login and retries the call once. Methods differ in which
 * failures they retry, which they return as error codes and which they rethrow.
 */
using Midas;
using System;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Runtime.InteropServices;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using KactusDiscovery;
using KNmActvaBD.ServiceReference;

namespace KNmActvaBD
{
    /// <summary>
    /// Registered for COM under the ProgId and GUID shown; AutoDual also exposes a class interface
    /// next to IKNmActva and IAppServer.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), GuidAttribute("39DE3110-E7BA-4FA2-B919-81ADB5E389D5"), ProgId("KNmActvaBD.KNmActva")]
    public class KNmActva : IKNmActva, IAppServer, IDisposable
    {
        #region "Variables Globales"
        /// <summary>
        /// Current service proxy, replaced by Set_Appserver; while it is still null, each
        /// forwarding call raises a NullReferenceException that the generic catch turns into a
        /// COMException.
        /// </summary>
        private IKNmActvaWCF com;
        /// <summary>
        /// Login input saved by ProgramLogin and replayed by InicializaServer on reconnect.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receive the outputs of the replayed login; InicializaServer reads only g_Txterror, as
        /// the text of the COMException it throws when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Endpoint values saved by Set_Appserver so InicializaServer can rebuild the channel to
        /// the same place.
        /// </summary>
        private string g_host;
        private string g_port;
        #endregion

        #region IAppServer Members

        /// <summary>
        /// Forwards a delta to the service. On a dropped channel it reconnects, logs in again and
        /// retries once. A failure in the retry escapes the catch block as a raw WCF exception, not
        /// a COMException. A timeout is not retried, as the server may already have applied the delta.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                // A null result is returned as DBNull, which COM interop marshals as a VT_NULL
                // variant rather than an empty one.
                return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? DBNull.Value;
            }
            catch (FaultException e)
            {
                // Faults come from the service itself, so only their text is passed on; this catch
                // must stay before CommunicationException, from which FaultException derives.
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData) ?? DBNull.Value;
            }
            catch (TimeoutException e)
            {
                // The COM error text is the exception type name joined directly to the fixed
                // idle-time message, not the exception's own text.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null command text reaches the service as an empty string.
            if (CommandText == null)
                CommandText = "";
            // DBNull becomes an empty string so that the branch below wraps it, and a DBNull
            // Params is sent as the one-element array [""].
            if (Params == DBNull.Value)
                Params = "";
            object[] DatosArr;

            // An object array is sent as is; any other value, such as 5, is sent as the single
            // element [5].
            if (Params is object[] && Params != DBNull.Value)
                DatosArr = (object[])Params;
            else
            {
                DatosArr = new object[1];
                DatosArr[0] = Params;
            }

            try
            {
                object resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref DatosArr, ref OwnerData);
                // Params is always handed back as an empty string; whatever the service writes
                // into DatosArr is not copied back to the caller.
                Params = "";
                return resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                object resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref DatosArr, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (TimeoutException e)
            {
                // Unlike most methods here, a timeout is also retried once after reconnecting; a
                // failure in either retry escapes as a raw WCF exception.
                InicializaServer();
                object resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref DatosArr, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] DatosArr;

            // The cast runs outside the try, so a value that is neither DBNull nor an object array
            // escapes as InvalidCastException rather than COMException; null passes the cast and
            // is sent as null, while DBNull is sent as [""].
            if (Data != DBNull.Value)
                DatosArr = (object[])Data;
            else
            {
                DatosArr = new object[1];
                DatosArr[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, DatosArr);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Reconnects, logs in again and retries once; a failure in the retry is not
                // wrapped in COMException.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, DatosArr);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Same single retry after reconnecting as in AS_DataRequest.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Same single retry; OwnerData is sent again as the caller passed it.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                // Row goes to the service as received, without conversion to an object array.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Unlike the other provider calls, a broken channel is not retried here; it
                // surfaces as a COMException with the exception's own text.
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        #endregion

        #region "Métodos"

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, so even a login that the service rejects becomes the
                // input InicializaServer replays later.
                g_data_in = p_data_in;
                // The cast sits inside the try, so a non-array input surfaces as a COMException
                // carrying the cast error's text.
                object[] prms = (object[])p_data_in;
                object[] prmsOUT;
                int resultado = com.ProgramLogin(prms, out prmsOUT, out p_txtError);
                p_data_out = prmsOUT;
                return resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Channel and timeout failures are reported as a result of 0 with the error text
                // and a boxed 0 as output, not as exceptions; InicializaServer throws only on a
                // result of 1, so a re-login that fails this way lets it go on to the retry.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] prms;
            // DBNull is sent as [""]; any other value must be an object array, and since this cast
            // is outside the try, anything else escapes as InvalidCastException.
            if (pDataIN == DBNull.Value)
            {
                prms = new object[1];
                prms[0] = "";
            }
            else
            {
                prms = (object[])pDataIN;
            }

            try
            {
                object[] prmsOUT;
                int resultado = com.Generic(prms, out prmsOUT);
                pDataOUT = prmsOUT;
                return resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Channel failures are not retried here; they become a COMException carrying the
                // type name and the idle-time message.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // No retry here or in the calls down to AsignaEmpresa; channel and timeout
                // failures both yield the type name, two spaces and the idle-time message.
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, as in the calls that follow, so a non-array argument
                // becomes a COMException whose text starts with the cast exception's type name.
                object[] arrPrg = (object[])pArrPrograma;
                object[] prmsOUT;

                com.BuscarPathProgramaArreglo(arrPrg, pStParams, pStTipUsua, pStCodUsua, out prmsOUT);
                pDataOUT = prmsOUT;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] prms = (object[])pDataIN;
                return com.GenerarRMT(prms);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] prms = (object[])pDataIN;
                com.AsignaEmpresa(prms);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Retried once after a reconnect when the channel breaks. A timeout is not retried, as the
        /// statement may already have run on the server.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] prms = (object[])pDataIN;
                object[] prmsOUT;
                int resultado = com.EjecutarSQL(prms, out prmsOUT, out pStError);
                pDataOUT = prmsOUT;
                return resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                // The input is cast again because locals declared in the try block are not in
                // scope here; the retry sends the same array.
                object[] prms = (object[])pDataIN;
                object[] prmsOUT;
                int resultado = com.EjecutarSQL(prms, out prmsOUT, out pStError);
                pDataOUT = prmsOUT;
                return resultado;
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] prms = (object[])pDataIn;
                object[] prmsOUT;
                int resultado = com.Procesar(prms, out prmsOUT, out pStError);
                pDataOut = prmsOUT;
                return resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                
                // Like ProgramLogin, channel and timeout failures come back as result 0 with the
                // error text and a boxed 0 as output, and nothing is retried.
                pDataOut = 0;
                pStError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                pDataOut = 0;
                pStError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] prms = (object[])pDataIn;
                object[] prmsOUT;
                int resultado = com.Progreso(prms, out prmsOUT, out pStError);
                pDataOut = prmsOUT;
                return resultado;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Both a broken channel and a timeout reconnect and retry once; an error in the
                // retry escapes unwrapped.
                InicializaServer();
                object[] prms = (object[])pDataIn;
                object[] prmsOUT;
                int resultado = com.Progreso(prms, out prmsOUT, out pStError);
                pDataOut = prmsOUT;
                return resultado;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                object[] prms = (object[])pDataIn;
                object[] prmsOUT;
                int resultado = com.Progreso(prms, out prmsOUT, out pStError);
                pDataOut = prmsOUT;
                return resultado;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion


        #region "Inicializar objeto WCF"
        /// <summary>
        /// Rebuilds the channel from the saved host and port, which aborts the old one, then
        /// replays the saved login on it; the contract requires sessions, so the new channel opens
        /// a new session and the login runs there before the retried call. A result of 1 raises a
        /// COMException with the service's error text. Before any Set_Appserver and ProgramLogin,
        /// the saved values are still null.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// Fixed Spanish text saying the idle time was exceeded and asking the user to log in
        /// again; several catches send it in place of the exception's own message.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Stores the endpoint values for later reconnects and replaces com, aborting the previous
        /// channel.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_host = valueA;
            g_port = valueB;
            // The new wrapper is built before the old channel is aborted, so if construction
            // throws, com still holds the previous channel.
            ServiceWrapper<IKNmActvaWCF> miServiceWrapper = new ServiceWrapper<IKNmActvaWCF>(valueA, valueB);
            if (com != null)
                ((IClientChannel)com).Abort();
            com = miServiceWrapper.Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public void Dispose()
        {
            // Does nothing if Set_Appserver never ran.
            if (com != null)
            {
                IClientChannel canal = (IClientChannel)com;
                // Close on a faulted channel throws CommunicationObjectFaultedException, so a
                // faulted channel is aborted instead.
                if (canal.State == CommunicationState.Faulted)
                    canal.Abort();
                else
                    canal.Close();
            }
        }
        #endregion


    }
}
