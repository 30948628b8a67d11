/*
 * Exposes a COM object that forwards each IAppServer and IKGnPronc call to a WCF service channel
 * and turns every failure into a COMException. Set_Appserver records the server and port, and
 * ProgramLogin records the login input. Together these let InicializaServer build a fresh channel
 * and log in again. Some calls then resend their request once after a communication error or
 * timeout, while others report it with a fixed inactivity text. Dispose releases the channel, and
 * the object holds one channel at a time.
 */
using Midas;
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;

namespace KGnProncBD
{
    /// <summary>
    /// AutoDual gives COM a dual class interface, so both early-bound and late-bound clients reach
    /// every public member, including the IAppServer ones, under this ProgId and GUID.
    /// </summary>
    [ProgId("KGnProncBD.KGnPronc")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("F89F3B89-C089-4923-BDB8-61B82EEC2206")]
    [ComVisible(true)]

    public class KGnPronc : IKGnPronc, IAppServer, IDisposable
    {

        /// <summary>
        /// Channel built by Set_Appserver, which aborts the one it replaces. InicializaServer
        /// replaces it when a call is retried after reconnecting, and Dispose closes or aborts it.
        /// </summary>
        private ServiceReference.IKGnProncWCF com;
        /// <summary>
        /// Fixed text sent in place of the exception's own message for timeouts and, in some
        /// methods, communication errors. The exception type's full name is put in front of it.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Login input saved by ProgramLogin and replayed by InicializaServer. It is null until
        /// ProgramLogin has run once.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// These two receive the outputs of the replayed login. Only g_Txterror is read, as the
        /// text of the COMException thrown when the replay returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Server and port from the last Set_Appserver call, which InicializaServer reuses to build
        /// the new channel.
        /// </summary>
        private string g_servidor;
        private string g_puerto;


        #region Implementacion de IAppServer

        /// <summary>
        /// After a CommunicationException or TimeoutException it reconnects through
        /// InicializaServer and resends once. An exception from the resent call is not covered by
        /// the sibling catch clauses, so it leaves the method unconverted. ErrorCount and OwnerData
        /// come from whichever call completes.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object AS_ApplyUpdates_result;
            try
            {
                AS_ApplyUpdates_result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM interop marshals as a null variant
                // rather than an empty one.
                if (AS_ApplyUpdates_result == null) { 
                    return DBNull.Value;
                }
                return AS_ApplyUpdates_result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // FaultException derives from CommunicationException, so this clause must stay
                // above the next one. Otherwise a service-side fault would trigger a reconnect and
                // resend.
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // If the replayed login returns 1, InicializaServer throws and the request is
                // never resent.
                InicializaServer();

                AS_ApplyUpdates_result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (AS_ApplyUpdates_result == null) { 
                    return DBNull.Value;
                }
                return AS_ApplyUpdates_result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                AS_ApplyUpdates_result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (AS_ApplyUpdates_result == null) { 
                    return DBNull.Value;
                }
                return AS_ApplyUpdates_result;
            }
            catch (Exception ex)
            {
                // The type name runs straight into the message with no separator. For example, an
                // InvalidOperationException gives "System.InvalidOperationException" followed
                // directly by its text.
                throw new COMException(ex.GetType().FullName + ex.Message);

            }
        }

        /// <summary>
        /// Shapes the COM arguments into what the contract needs, then handles errors as
        /// AS_ApplyUpdates does, with one resend after a communication error or timeout.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) { CommandText = ""; }
            // DBNull parameters become an empty string, which the next step wraps, so the service
            // receives { "" }.
            if (Params is DBNull) { Params = ""; }
            object[] parametros;
            object AS_GetRecords_result;
            // Any non-array value, including null, is wrapped in a one-element array. For example,
            // 5 is sent as { 5 } and null as { null }.
            if (Params is object[])
            {
                parametros = (object[])Params;
            }
            else
            {
                parametros = new object[1];
                parametros[0] = Params;
            }
            try
            {
                // The service may change parametros by reference, but nothing is copied back. The
                // caller's Params is set to an empty string after each successful call.
                AS_GetRecords_result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params= "";
                return AS_GetRecords_result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                AS_GetRecords_result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return AS_GetRecords_result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                AS_GetRecords_result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return AS_GetRecords_result;
            }

            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);

            }
        }
        /// <summary>
        /// Resends only after a CommunicationException. A timeout is reported with the fixed
        /// inactivity text instead.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arreglo;
            // This cast runs before the try, so a non-array Data throws InvalidCastException to
            // the caller without COMException wrapping. A null Data is sent as a null array.
            if (!(Data is DBNull))
            {
                arreglo = (object[])Data;
            }
            else
            {
                // DBNull is sent as { "" }.
                arreglo = new object[1];
                arreglo[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, arreglo);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arreglo);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);

            }
        }
        /// <summary>
        /// Handles errors as AS_DataRequest does: one reconnect and resend after a communication
        /// error, and the fixed inactivity text after a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }

            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);

            }
        }
        /// <summary>
        /// Handles errors as AS_DataRequest does. OwnerData is passed by reference to the service
        /// on both the first call and the resend.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }

            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);

            }
        }
        /// <summary>
        /// Row is forwarded as it is, without the DBNull or array reshaping that other calls apply.
        /// Errors are handled as in AS_DataRequest.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }

            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);

            }
        }
        /// <summary>
        /// There is no resend here. Communication errors surface as a COMException with the
        /// exception's own message, and timeouts carry the fixed inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }

            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);

            }
        }

        #endregion

        #region  Implementacion de IKGnPronc



        /// <summary>
        /// Saves the login input first so that InicializaServer can replay it. A communication
        /// error or timeout is not thrown. It returns 1 with p_data_out set to 0 and the error text
        /// in p_txtError.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {

            try
            {
                g_data_in = p_data_in;
                object[] pDataOut;
                int ProgramLogin_result;
                // A non-array p_data_in fails this cast, reaches the last clause and becomes a
                // COMException holding just the message. The outputs are copied only after the
                // service returns.
                ProgramLogin_result=com.ProgramLogin((object[])p_data_in, out pDataOut, out p_txtError);
                p_data_out=pDataOut;
                return ProgramLogin_result;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // p_data_out gets a boxed 0. This method never reconnects, so InicializaServer can
                // call it without looping, and the 1 returned here is what makes InicializaServer
                // throw.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }

            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }
        /// <summary>
        /// Sends the input as an array, mapping DBNull to { "" }, and never resends. Communication
        /// errors and timeouts both report the fixed inactivity text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] parametros;   
            if (pDataIN is DBNull)
            {
                parametros = new object[1];
                parametros[0] = "";
            }
            else
            {
                // A non-array input throws InvalidCastException here, outside the try, so it
                // reaches the caller without COMException wrapping.
                parametros = (object[])pDataIN;
            }
            try
            {
                object[] pDataOut;
                int Generic_result;
                Generic_result = com.Generic(parametros, out pDataOut);
                pDataOUT=pDataOut;
                return Generic_result;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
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
        /// <summary>
        /// Returns the DateTime the service reports. Like every IKGnPronc call except EjecutarSQL
        /// it never reconnects, and its messages put two spaces between the type name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {

            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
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
        public void ActualizarSalidas(String pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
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
        /// pDataOUT is set only when the service call succeeds. The cast sits inside the try, so a
        /// non-array pArrPrograma comes back as a COMException naming System.InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pOut;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pOut);
                pDataOUT = pOut;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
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
        /// A non-array input fails the cast inside the try and is reported as a COMException naming
        /// System.InvalidCastException.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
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
        /// Maps errors the same way as GenerarRMT, and nothing is returned on success.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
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
        /// The only IKGnPronc call that reconnects. After a communication error or timeout it
        /// rebuilds the session once and resends the same input, and pStError comes from whichever
        /// call completes.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError)
        {
            try
            {
                object[] pDataOut;
                int EjecutarSQL_resultado;
                EjecutarSQL_resultado = com.EjecutarSQL((object[])pDataIN, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return EjecutarSQL_resultado;
            }
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object[] pDataOut;
                int EjecutarSQL_resultado;
                EjecutarSQL_resultado = com.EjecutarSQL((object[])pDataIN, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return EjecutarSQL_resultado;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] pDataOut;
                int EjecutarSQL_resultado;
                EjecutarSQL_resultado = com.EjecutarSQL((object[])pDataIN, out pDataOut, out pStError);
                pDataOUT = pDataOut;
                return EjecutarSQL_resultado;
            }

            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        #endregion
        /// <summary>
        /// Relies on Set_Appserver and ProgramLogin having run before, because it reuses the saved
        /// server, port and login input. It aborts the current channel, builds a new one, then logs
        /// in on it. A result of 1, whether from the service or from ProgramLogin's own error
        /// handling, throws a COMException with the login error text, so the caller's resend is
        /// skipped.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {

                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Must run before any other call. It aborts the previous channel before replacing it.
        /// </summary>
        public void Set_Appserver(String pStServidor, String pStPuerto)
        {
            g_servidor = pStServidor;
            g_puerto = pStPuerto;
            if (com != null)
            {
                ((System.ServiceModel.IClientChannel)com).Abort();
            }
            // The channel comes from a new ServiceWrapper built from the same server and port
            // strings, and the wrapper object itself is not kept.
            com = new ServiceWrapper<ServiceReference.IKGnProncWCF>(pStServidor, pStPuerto).Channel;
        }
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        public void Dispose()
        {
            if (com != null)
            {
                // Calling Close on a faulted WCF channel throws, so a faulted channel is aborted
                // instead. A channel in any other state gets an orderly Close.
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                    return;
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)com).Close();
                }
            }
        }
    }
}
