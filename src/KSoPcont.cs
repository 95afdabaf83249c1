/*
 * Puts a remote WCF service behind a COM object. Each public method forwards its arguments to the
 * IKSoPcontWCF channel held in com, reshaping COM values such as DBNull and single values into the
 * object[] form the contract needs, and turning most failures into a COMException. Set_Appserver
 * must run first to create the channel. ProgramLogin stores its input so InicializaServer can
 * rebuild the channel and log in again after a communication error or timeout; some methods then
 * resend once, others only report the failure. Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using KSoPcontBD.ServiceReference;
using KactusDiscovery;
using System.ServiceModel;

namespace KSoPcontBD
{
    /// <summary>
    /// COM clients create the object by this ProgId, and AutoDual exposes all public methods
    /// through a dual class interface, including the AS_ methods that IKSoPcont does not declare.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KSoPcontBD.KSoPcont")]
    [Guid("B44B5DFE-8175-464B-8408-1EDE933BE239")]
    [ComVisible(true)]
    public class KSoPcont : IKSoPcont, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Appended after the exception type name in errors raised for communication failures and
        /// timeouts; it tells the user the inactivity time was exceeded and to log in again.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Null until Set_Appserver runs. Every remote call uses it inside a try, so a call made
        /// before that fails with a NullReferenceException that the final catch wraps as a
        /// COMException.
        /// </summary>
        IKSoPcontWCF com;
        public KSoPcont()
        {
        }

        /// <summary>
        /// Login input kept by ProgramLogin and replayed by InicializaServer; it stays null if no
        /// login has been made.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receive the results of a re-login; only g_Txterror is read, as the message of a failed
        /// re-login.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Host and port from the last Set_Appserver call, reused to rebuild the channel.
        /// </summary>
        string g_host;
        string g_port;

        /// <summary>
        /// The service contract requires a session, so a rebuilt channel is a new session and needs
        /// its own login. Only a login result of 1 counts as failure. Callers run this from inside
        /// a catch block, so the COMException thrown here leaves the calling method directly and
        /// skips its later catch clauses.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Keeps the host and port so InicializaServer can rebuild the same channel. Calling this
        /// again aborts the previous channel before replacing com.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            if (com != null)
                ((IClientChannel)com).Abort();
            com = new ServiceWrapper<IKSoPcontWCF>(host, port).Channel;
        }

        /// <summary>
        /// On a communication error or timeout, it reconnects. The delta is sent again only when the
        /// channel was already faulted, so it never reached the server; otherwise it may have been
        /// applied and the failure is reported. A second failure is not caught and leaves the
        /// method as a raw exception.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // COM callers get DBNull rather than a null reference when the server returns
                // nothing.
                if (ret == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return ret;
                }
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                if (!(e is CommunicationObjectFaultedException))
                    throw new COMException(e.GetType().FullName + Message);
                object ret = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (ret == null)
                {
                    return DBNull.Value;
                }
                else
                {
                    return ret;
                }
            }
            catch (TimeoutException e)
            {
                // The reconnect only prepares the object for the caller's next call; the timed-out
                // delta is not resent.
                InicializaServer();
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }
            // The contract takes object[] Params. DBNull first becomes an empty string, then, like
            // any value that is not an array, is wrapped in a one-element array: DBNull gives
            // [""], the value 7 gives [7], and an existing object[] is sent unchanged.
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] pars;
            if (Params is object[])
            {
                pars = (object[])(Params);
            }
            else
            {
                pars = new object[1];
                pars[0] = Params;
            }
            try
            {
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pars, ref OwnerData);
                // The caller's Params is reset to an empty string instead of receiving the array
                // returned through ref pars. Any parameter values the server sends back are
                // therefore dropped.
                Params = "";
                return ret;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // Unlike AS_ApplyUpdates, the request is resent after any communication error, and
                // also after a timeout below. A failure of the resend is not caught. The resend is
                // what assigns RecsOut and OwnerData on this path.
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pars, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pars, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] pars;

            // Any Data other than DBNull must be an object[] or null; null is sent as null. The
            // cast runs before the try, so a wrong type escapes as an InvalidCastException rather
            // than a COMException. DBNull becomes [""].
            if (!(Data is DBNull))
            {
                pars = (object[])Data;
            }
            else
            {
                pars = new object[1];
                pars[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, pars);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // A single resend on the rebuilt channel; a second failure is not caught.
                return com.AS_DataRequest(ProviderName, pars);
            }
            catch (TimeoutException e)
            {
                // A timeout here is reported without reconnecting, so the same channel serves the
                // next call.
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
            catch (CommunicationException)
            {
                InicializaServer();
                // Same recovery as AS_DataRequest: reconnect, resend once, and let a second
                // failure through uncaught.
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
            catch (CommunicationException)
            {
                InicializaServer();
                // Reconnects and resends once, like AS_DataRequest, with OwnerData passed again as
                // it stands after the failed call.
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
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // Reconnects and resends once; a timeout below is only reported.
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
                // Communication errors are neither retried nor followed by a reconnect; the error
                // keeps its own message instead of the inactivity text.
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

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, so a later reconnect can replay this input even if this
                // login fails.
                g_data_in = p_data_in;
                object[] dataOut;
                // p_data_in must be an object[] or null. A wrong type raises InvalidCastException
                // inside the try, and the final catch reports it as a COMException with only its
                // message.
                int resp = com.ProgramLogin(((object[])(p_data_in)), out dataOut, out p_txtError);
                p_data_out = dataOut;
                return resp;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // A transport failure returns 1 with the error text and does not throw, so
                // InicializaServer reports it as a failed login.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (TimeoutException e)
            {
                // A timeout is reported the same way as a transport failure, with a boxed 0 as
                // output and result 1.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pars;

            // DBNull becomes [""]. Any other input is cast to object[] before the try, so a wrong
            // type escapes as an InvalidCastException.
            if (pDataIN is DBNull)
            {
                pars = new object[1];
                pars[0] = "";
            }
            else
            {
                pars = (object[])(pDataIN);
            }

            try
            {
                object[] dataOut;
                int resp = com.Generic(pars, out dataOut);
                pDataOUT = dataOut;
                return resp;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // No reconnect or resend here; communication errors and timeouts both give the
                // inactivity message.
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

        public DateTime BuscarFechaServidor()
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
                // This method and the four after it neither reconnect nor resend, and join the
                // type name and message with two spaces.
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

        public void BuscarPathProgramaArreglo(
                                              object pArrPrograma, string pStParams, string pStTipUsua,
                                              string pStCodUsua, out object pDataOUT
                                             )
        {
            try
            {
                object[] dataOut;
                // The cast runs inside the try, so a pArrPrograma that is not an object[] is
                // reported as a COMException through the final catch.
                com.BuscarPathProgramaArreglo(((object[])(pArrPrograma)),pStParams, pStTipUsua, pStCodUsua, out dataOut);
                pDataOUT = dataOut;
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
                // A pDataIN that is not an object[] fails inside the try and becomes a
                // COMException.
                return com.GenerarRMT(((object[])(pDataIN)));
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
                // The result of the remote call is void, so success is known only by the absence
                // of an exception.
                com.AsignaEmpresa(((object[])(pDataIN)));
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
        /// On a communication error or timeout, it logs in again. The statement is repeated once
        /// only when the channel was already faulted, so it never reached the server; otherwise it
        /// may have run there and the failure is reported instead.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] dataOut;
                Int32 resp = com.EjecutarSQL(((object[])(pDataIN)), out dataOut, out pStError);
                pDataOUT = dataOut;

                return resp;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                if (!(e is CommunicationObjectFaultedException))
                    throw new COMException(e.GetType().FullName + "  " + Message);
                object[] dataOut;
                // The input is cast again for the resend; its error text comes back through
                // pStError as on the first attempt.
                Int32 resp = com.EjecutarSQL(((object[])(pDataIN)), out dataOut, out pStError);
                pDataOUT = dataOut;
                return resp;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Close ends the session normally. A faulted channel cannot be closed, since Close would
        /// throw, so it is aborted instead. com is not cleared afterward.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((ICommunicationObject)com).Close();
            }
        }
    }
}
