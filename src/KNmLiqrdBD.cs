/*
 * Adapts a session-based WCF service channel for COM clients: each public method forwards its
 * arguments to the channel held in com and turns WCF errors into COMException. Set_Appserver has
 * to run before any other call, because it builds that channel and keeps the two values it was
 * built from. ProgramLogin stores its input, so that InicializaServer can later abort a broken
 * channel, build a new one from the same values and log in again. Several methods then retry the
 * failed call once on the new channel. The others report the failure at once, using the inactivity
 * text held in Message.
 */
using System;
using System.ServiceModel; 
using System.Runtime.InteropServices;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using KactusDiscovery;

namespace KNmLiqrdBD
{
    #region INTERFAZ COM
    /// <summary>
    /// COM contract for the login, query and utility operations, which the class implements next to
    /// Midas.IAppServer; array arguments are typed as object here and cast to object[] before they
    /// reach the service.
    /// </summary>
    [Guid("EBD78897-13A3-49B0-B34E-6257AA04B91D"),ComVisible(true)]
    public interface IComAppServer
    {
        void Set_Appserver(String valueA, String valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError); 
    }
    #endregion

    /// <summary>
    /// AutoDual generates a class interface that supports both early- and late-bound COM callers,
    /// and the ProgId is the name under which COM clients create the object.
    /// </summary>
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("474DE8BF-E256-4593-A0C3-21E92287C5E8"), ProgId("KNmLiqrdBD.KNmLiqrd")]
    public class KNmLiqrd : IComAppServer, Midas.IAppServer, IDisposable
    {
        #region Manejo de la Conexion COM
        /// <summary>
        /// Channel used by every forwarding call; it stays null until Set_Appserver runs, so an
        /// earlier call fails with a NullReferenceException that the general catch wraps in a
        /// COMException.
        /// </summary>
        KNmLiqrdBD.ServiceReference.IKNmLiqrdWCF com = null;

        /// <summary>
        /// Last login input, kept so that InicializaServer can replay the same login on a new
        /// channel.
        /// </summary>
        object g_data_in = null;
        /// <summary>
        /// Receives the output of a replayed login; g_Txterror receives its error text, which
        /// becomes the COMException message when the replay returns 1.
        /// </summary>
        object g_data_out = null;
        String g_Txterror = null;

        /// <summary>
        /// Endpoint values from the last Set_Appserver call, reused when the channel is rebuilt.
        /// </summary>
        String g_valueA = null;
        String g_valueB = null;
        /// <summary>
        /// Appended directly to the exception type name when a call fails by timeout or by
        /// communication error and is not retried.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        #endregion

        #region KNmLiqrdBD
        /// <summary>
        /// Opens no connection; Set_Appserver creates the channel.
        /// </summary>
        public KNmLiqrd()
        {
        }

        #region Manejo de la conexión
        /// <summary>
        /// Reconnects after a communication failure by aborting the channel, building a new one and
        /// replaying the saved login. Only a login result of 1 is treated as failure. Because
        /// ProgramLogin returns 0 on its own communication or timeout errors, a failed relogin does
        /// not throw here, and the caller's retry then runs on the new channel.
        /// </summary>
        void InicializaServer()
        {
            // The channel that failed is aborted before it is replaced, so its session is released.
            ((IClientChannel)com).Abort();
            this.Set_Appserver(g_valueA, g_valueB);
            // ProgramLogin stores g_data_in again with the same value, so later replays send
            // identical input.
            int result = this.ProgramLogin(this.g_data_in, out g_data_out, out g_Txterror);
            if (result == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Stores the values before creating the channel, so a later reconnect uses exactly these
        /// arguments; calling it again sends every later call through the new channel.
        /// </summary>
        public void Set_Appserver(String valueA, String valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            var client = new ServiceWrapper<KNmLiqrdBD.ServiceReference.IKNmLiqrdWCF>(valueA, valueB);
            com = client.Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A WCF channel in the Faulted state throws if Close is called, so it is aborted; any
        /// other channel is closed normally so its session ends cleanly.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }
        #endregion

        #region AppServer
        public object AS_ApplyUpdates(String ProviderName, object Delta, int MaxErrors, out int ErrorCount,
                ref object OwnerData)
        {
            // A null service result is returned as DBNull.Value, which COM interop marshals as a
            // null variant instead of an empty one.
            object result;
            try
            {
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                    return DBNull.Value;
                else
                    return result;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this catch must come
                // first: a server-side fault keeps its own text and never triggers a reconnect.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // On a transport failure the channel is rebuilt and the delta is sent once more,
                // and ErrorCount and OwnerData come from that second call. An exception from the
                // retry escapes this catch unwrapped, since the sibling catches do not apply to
                // it.
                InicializaServer();
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                    return DBNull.Value;
                else
                    return result;
            }
            catch (TimeoutException ex)
            {
                // The server may still apply a delta that timed out, so it is not sent again.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                // Type name and message are joined with no separator, for example
                // "System.InvalidCastException" followed directly by the exception text.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalizes the arguments before forwarding: a null CommandText becomes "", and Params is
        /// passed unchanged when it is an object[], otherwise it is wrapped in a one-element array.
        /// For example, Params = 5 is sent as {5}, and DBNull is first turned into "" and then sent
        /// as {""}.
        /// </summary>
        public object AS_GetRecords(String ProviderName, int Count, out int RecsOut, int Options,
                String CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }

            if (Params is DBNull)
            {
                Params = "";
            }

            object[] arrPar;
            if ((Params is object[]) && !(Params is DBNull))
                arrPar = (object[])Params;
            else
            {
                arrPar = new object[1];
                arrPar[0] = Params;
            }

            try
            {
                object ReturnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrPar, ref OwnerData);
                // The service may update arrPar, but that value is not copied back; on success the
                // caller's Params always returns as an empty string.
                Params = "";
                return ReturnValue;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object ReturnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrPar, ref OwnerData);
                Params = "";
                return ReturnValue;
            }
            catch (TimeoutException)
            {
                // Unlike the other provider methods, a timeout here also leads to a reconnect and
                // one retry, treated the same as a communication failure.
                InicializaServer();
                object ReturnValue = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrPar, ref OwnerData);
                Params = "";
                return ReturnValue;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(String ProviderName, object Data)
        {
            object[] arrPar;
            // The cast runs outside the try, so input that is not an array escapes as a raw
            // InvalidCastException rather than a COMException; a null Data is passed on as null.
            if (!(Data is DBNull))
                arrPar = (object[])Data;
            else
            {
                arrPar = new object[1];
                arrPar[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, arrPar);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arrPar);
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
        /// Follows the same pattern as AS_DataRequest: one reconnect and retry after a
        /// communication failure, while a timeout is reported with the inactivity text and is not
        /// retried.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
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

        public object AS_GetParams(String ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData is passed by reference to the service, so the caller sees the value
                // the service returns.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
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

        public object AS_RowRequest(String ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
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
        /// The one provider method that never reconnects: a communication failure becomes a
        /// COMException carrying the exception's own message.
        /// </summary>
        public void AS_Execute(String ProviderName, String CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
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

        #region KNmC53
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the call, so even a failed attempt becomes the input that
                // InicializaServer replays.
                g_data_in = p_data_in;
                // Input that is not an array throws InvalidCastException here, which the general
                // catch turns into a COMException with only the message.
                object[] arrParametros = (object[])p_data_in;
                object[] arrRetorno;
                int result = com.ProgramLogin(arrParametros, out arrRetorno, out p_txtError);
                p_data_out = arrRetorno;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Communication and timeout failures are reported through the return value instead
                // of an exception: result 0, p_data_out set to a boxed 0 and the error text in
                // p_txtError.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arrPar;
            // DBNull input is sent as the one-element array {""}; the cast of any other value runs
            // outside the try, so input that is not an array escapes unwrapped.
            if (!(pDataIN is DBNull))
                arrPar = (object[])pDataIN;
            else
            {
                arrPar = new object[1];
                arrPar[0] = "";
            }

            try
            {
                object[] arrReturn;
                int result = com.Generic(arrPar, out arrReturn);
                pDataOUT = arrReturn;
                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Generic does not reconnect; a communication failure is reported like a timeout,
                // as the type name plus the inactivity text.
                throw new COMException(ex.GetType().FullName + Message);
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

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // In this method and the ones below, two spaces separate the exception type name
                // from the message text.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(String pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT)
        {
            try
            {
                // Because the cast runs inside the try, input that is not an array is reported as
                // a COMException that begins with the InvalidCastException type name.
                object[] pDataIN = (object[])pArrPrograma;
                object[] pDataOUTwcf;
                com.BuscarPathProgramaArreglo(pDataIN, pStParams, pStTipUsua, pStCodUsua, out pDataOUTwcf);
                // pDataOUT is filled only after the service call returns; every failure path
                // throws instead.
                pDataOUT = pDataOUTwcf;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The integer result is returned to the COM caller unchanged; a failure of any
                // kind is reported as a COMException and never as a return value.
                object[] pDataINwcf = (object[])pDataIN;
                return com.GenerarRMT(pDataINwcf);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // No reconnect is attempted, so after a communication failure the caller must set
                // up the channel and log in again.
                object[] pDataINwcf = (object[])pDataIN;
                com.AsignaEmpresa(pDataINwcf);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] pDataINwcf;
            object[] pDataOUTwcf;

            try
            {
                pDataINwcf = (object[])pDataIN;
                // pStError is filled by the service and passed straight back to the caller; on a
                // reconnect retry, both it and pDataOUT come from the second call.
                int result = com.EjecutarSQL(pDataINwcf, out pDataOUTwcf, out pStError);
                pDataOUT = pDataOUTwcf;

                return result;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // A transport failure leads to a reconnect and one more run of the statement; an
                // exception from that retry is not wrapped in a COMException.
                InicializaServer();
                pDataINwcf = (object[])pDataIN;
                int result = com.EjecutarSQL(pDataINwcf, out pDataOUTwcf, out pStError);
                pDataOUT = pDataOUTwcf;

                return result;
            }
            catch (TimeoutException ex)
            {
                // The server may still complete a statement that timed out, so it is not run again.
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion

        #endregion
    }
}
