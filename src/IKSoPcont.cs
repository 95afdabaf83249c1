/*
 * Declares the COM contract, under a fixed interface GUID, that KSoPcont exposes to COM clients.
 * Apart from Set_Appserver, which picks the server, each method matches a WCF operation of the
 * same name but takes untyped object values where the service expects object[].
 */
using System;
using System.Runtime.InteropServices;

namespace KSoPcontBD
{
    [Guid("735AF46E-09DD-4AED-8E16-1D31133A583A")]
    [ComVisible(true)]
    public interface IKSoPcont
    {
        void Set_Appserver(string host, string port);
        /// <summary>
        /// A result of 1 is treated as a failed login, with the reason in p_txtError.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        Int32 Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        Int32 EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
