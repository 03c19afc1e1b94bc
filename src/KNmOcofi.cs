/*
 * Exposes the remote application server to COM clients. Each member casts or wraps its variant
 * arguments into the object arrays the WCF contract expects, forwards the call over one shared
 * channel and turns WCF errors into COMException. Set_Appserver must run first to build the
 * channel, and ProgramLogin should follow, because both save their arguments in fields that
 * InicializaServer replays to rebuild the channel and log in again. Some members call
 * InicializaServer on a communication error or timeout and retry once; the rest report those
 * errors with an inactivity message.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmOcofiBD
{
    [ProgId("KNmOcofiBD.KNmOcofi")]
    [Guid("E7FD5CFF-C634-40E1-BF9B-3FB548368AA8")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class KNmOcofi : IKNmOcofi, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel created by Set_Appserver; every forwarding call goes through it. It stays null
        /// until Set_Appserver runs, so an earlier call fails with a NullReferenceException that
        /// the method's general handler turns into a COMException.
        /// </summary>
        KNmOcofiBD.ServiceReference.IAppServerWcf com;
        /// <summary>
        /// Login input saved by ProgramLogin; InicializaServer passes it back to ProgramLogin after
        /// rebuilding the channel.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receive the output and error text of that replayed login; InicializaServer reads only
        /// g_Txterror, to build its exception.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Read only by InicializaServer.
        /// </summary>
        string g_host;
        string g_port;

        /// <summary>
        /// Retries once after InicializaServer on a communication error or timeout. The retry runs
        /// inside the catch block, so an exception it throws leaves the method as it is, without
        /// the COMException wrapping below.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object servicioEntidad = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);


                // A null result becomes DBNull.Value, which COM interop marshals as a Null variant
                // rather than an empty one.
                return servicioEntidad == null ? DBNull.Value : servicioEntidad;
            }
            catch (System.ServiceModel.FaultException d)
            {
                throw new COMException(d.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object reintento = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return reintento == null ? DBNull.Value : reintento;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object reintento = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return reintento == null ? DBNull.Value : reintento;
            }
            catch (Exception e)
            {
                // The COM message is the exception's full type name followed directly by its
                // message, with no separator.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Appended to the type name when a communication error or timeout is reported rather than
        /// retried. For example, a timeout in AS_DataRequest gives "System.TimeoutException"
        /// immediately followed by this text.
        /// </summary>
        readonly string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null command text is sent as an empty string, and DBNull params become an empty
            // string that the else branch below wraps, so DBNull ends up as a one-element array
            // holding "".
            if (CommandText == null)
                CommandText = "";
            if (Params is System.DBNull)
                Params = "";
            object[] arrParams = null;
            // The contract takes object[], so an array is passed as it is and any other single
            // value is wrapped in a one-element array.
            if (Params is object[])
                arrParams = (Object[])Params;
            else
            {
                arrParams = new Object[1];
                arrParams[0] = Params;
            }
            try
            {
                object servicioEntidad = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                // After every successful call the caller's ref Params is set to an empty string;
                // values the service writes back into arrParams are not returned to it.
                Params = "";
                return servicioEntidad;
            }
            catch (System.ServiceModel.FaultException d)
            {
                throw new COMException(d.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                var reintento = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return reintento;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                var reintento = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return reintento;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Data must be DBNull or an object array; the cast happens before the try block, so any
        /// other value throws InvalidCastException straight to the caller. Only a communication
        /// error triggers a reconnect and retry; a timeout is reported with the inactivity message.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            Object[] arrData;
            if (!(Data is System.DBNull))
                arrData = (Object[])Data;
            else
            {
                arrData = new Object[1];
                // DBNull is sent as a one-element array holding an empty string.
                arrData[0] = "";
            }
            try
            {

                return com.AS_DataRequest(ProviderName, arrData);

            }
            catch (System.ServiceModel.FaultException d)
            {
                throw new COMException(d.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arrData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Same error handling as AS_DataRequest: reconnect and retry once on a communication
        /// error, inactivity message on a timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException d)
            {
                throw new COMException(d.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Error handling matches AS_DataRequest.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException d)
            {
                throw new COMException(d.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Error handling matches AS_DataRequest; Row is passed through unchanged.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {


            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException d)
            {
                throw new COMException(d.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Never reconnects: a communication error is reported with its own message and a timeout
        /// with the inactivity message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {


            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException d)
            {
                throw new COMException(d.Message);
            }
            catch (System.ServiceModel.CommunicationException f)
            {
                throw new COMException(f.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Rebuilds the channel from g_host and g_port, then replays the last login with g_data_in;
        /// a login result of 1 is treated as failure and raised with the returned error text.
        /// ProgramLogin returns 0 instead of throwing when its own call hits a communication error
        /// or timeout, so that case does not throw here and the caller goes straight to its retry.
        /// </summary>
        private void InicializaServer()
        {

            //inicializamos la conexion
            Set_Appserver(g_host, g_port);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            { throw new COMException(g_Txterror); }
        }

        /// <summary>
        /// Stores the endpoint values first so that a later reconnect can rebuild the same channel.
        /// The previous channel is aborted first, so that its connection is released.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            // Abort releases the old channel without throwing even when it is faulted, which it
            // may be when InicializaServer calls here after a communication error.
            if (com != null)
                ((System.ServiceModel.IClientChannel)com).Abort();
            // Asignar valores.
            com = new KactusDiscovery.ServiceWrapper<KNmOcofiBD.ServiceReference.IAppServerWcf>(host, port).Channel;

        }


        /// <summary>
        /// Close on a faulted channel throws CommunicationObjectFaultedException, so a faulted
        /// channel is aborted instead.
        /// </summary>
        public void Dispose()
        {
            //cerramos el canal y validamos por si está dañado el canal

            if (com != null)
            {
                var canal = (System.ServiceModel.IClientChannel)com;
                if (canal.State == System.ServiceModel.CommunicationState.Faulted)
                {
                    canal.Abort();
                }
                else
                {
                    canal.Close();
                }
            }

        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {

            try
            {
                // Saved before the call, so InicializaServer can replay it even if this login
                // fails.
                g_data_in = p_data_in;

                Object[] pDataOUT;
                // p_data_in must be an object array; any other type throws InvalidCastException,
                // which the general handler reports with its message only.
                var resultado = com.ProgramLogin((Object[])p_data_in, out pDataOUT, out p_txtError);


                p_data_out = pDataOUT;
                return resultado;
            }
            catch (System.ServiceModel.FaultException d)
            {
                throw new COMException(d.Message);
            }
            catch (System.ServiceModel.CommunicationException f)
            {
                // A communication error or timeout is not thrown: the method returns 0, with the
                // exception message in p_txtError and a boxed 0 in p_data_out.
                p_data_out = 0;
                p_txtError = f.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// DBNull is sent as [""], and anything else must be an object array, cast before the try
        /// block. Communication errors and timeouts are not retried; both are reported with the
        /// inactivity message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {


            Object[] pArrDataIN;
            if (pDataIN is System.DBNull)
            {
                pArrDataIN = new object[1];
                pArrDataIN[0] = "";
            }
            else
            {
                pArrDataIN = (Object[])pDataIN;
            }
            try
            {
                Object[] _pDataOUT;
                var resultado = com.Generic(pArrDataIN, out _pDataOUT);


                pDataOUT = _pDataOUT;
                return resultado;
            }
            catch (System.ServiceModel.FaultException d)
            {
                throw new COMException(d.Message);
            }
            catch (System.ServiceModel.CommunicationException f)
            {
                throw new COMException(f.GetType().FullName + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Does not retry. From this member on, messages put two spaces between the exception type
        /// name and the text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException d)
            {
                throw new COMException(d.Message);
            }
            catch (System.ServiceModel.CommunicationException f)
            {
                throw new COMException(f.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }


        /// <summary>
        /// Does not retry; errors are reported as in BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException d)
            {
                throw new COMException(d.Message);
            }
            catch (System.ServiceModel.CommunicationException f)
            {
                throw new COMException(f.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// The cast sits inside the try block, so a non-array pArrPrograma comes back as a
        /// COMException naming InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                Object[] _dataOUT;
                com.BuscarPathProgramaArreglo((Object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out _dataOUT);

                pDataOUT = _dataOUT;
            }
            catch (System.ServiceModel.FaultException d)
            {
                throw new COMException(d.Message);
            }
            catch (System.ServiceModel.CommunicationException f)
            {
                throw new COMException(f.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Same cast-inside-try handling as BuscarPathProgramaArreglo.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((Object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException d)
            {
                throw new COMException(d.Message);
            }
            catch (System.ServiceModel.CommunicationException f)
            {
                throw new COMException(f.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Same handling as GenerarRMT; nothing is returned.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((Object[])pDataIN);

            }
            catch (System.ServiceModel.FaultException d)
            {
                throw new COMException(d.Message);
            }
            catch (System.ServiceModel.CommunicationException f)
            {
                throw new COMException(f.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Retries once after InicializaServer on either a communication error or a timeout. An
        /// exception from the retry leaves its catch block without conversion.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError)
        {
            try
            {
                Object[] _pDataOUT;
                var resultado = com.EjecutarSQL((Object[])pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return resultado;
            }
            catch (System.ServiceModel.FaultException d)
            {
                throw new COMException(d.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // The retry uses the same input after the login is replayed.
                Object[] _pDataOUT;
                var resultado = com.EjecutarSQL((Object[])pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return resultado;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                Object[] _pDataOUT;
                var resultado = com.EjecutarSQL((Object[])pDataIN, out _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return resultado;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

    }
}
