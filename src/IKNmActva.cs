/*
 * Declares the COM-visible surface, bound by the given GUID. Members take and return loosely typed
 * object values, which the implementing class casts to object arrays before forwarding them to the
 * service.
 */
using System;
using System.Runtime.InteropServices;
using KNmActvaBD.ServiceReference;

namespace KNmActvaBD
{    [ComVisible(true), Guid("7B3A73DA-9FC3-4B90-B31C-86C4521DFA36")]
    public interface IKNmActva
    {
        void Set_Appserver(string valueA, string valueB);
        /// <summary>
        /// The implementation keeps this input and replays it whenever a retry rebuilds the
        /// connection.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        /// <summary>
        /// Retried once after a reconnect when the channel breaks; a timeout is not retried.
        /// </summary>
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Procesar(object pDataIn, out object pDataOut, out string pStError);
        int Progreso(object pDataIn, out object pDataOut, out string pStError);
    }
}
