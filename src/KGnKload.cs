/*
 * Wraps a WCF channel so that COM clients can call the IAppServer data-provider operations and
 * most IKGnKload operations, each forwarded to the same-named operation on the channel. Variants
 * from COM are turned into object arrays before the call, and WCF faults, communication errors and
 * timeouts are turned into COMExceptions. Set_Appserver must run before any call, since it builds
 * the channel and stores the values a reconnect needs; ProgramLogin then records its input. On a
 * lost connection several methods call InicializaServer, which rebuilds the channel, replays the
 * stored login and then repeats the call once.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;

namespace KGnKloadBD
{
    [ComVisible(true)]
    [Guid("9FECBE3E-8E0A-4F01-8857-3566EC797DAD")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KGnKloadBD.KGnKload")]
    public class KGnKload : IKGnKload, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Fixed text placed after the exception type name when a communication error or timeout is
        /// reported. For example, a timeout in AS_GetParams raises "System.TimeoutException"
        /// followed directly by this text, while the methods from BuscarFechaServidor on put two
        /// spaces between them.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Channel built by Set_Appserver and cast to IClientChannel to abort or close it. It is
        /// null until Set_Appserver first runs, so a call made before that fails with a
        /// NullReferenceException, which the catch-all turns into a COMException.
        /// </summary>
        ServiceReference.IKGnKloadWCF com;
        /// <summary>
        /// Login input kept by ProgramLogin so that InicializaServer can send the same login again
        /// on a new channel; the next two fields only receive that replayed login's outputs.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Connection values from the last Set_Appserver call, passed again when InicializaServer
        /// rebuilds the channel.
        /// </summary>
        string g_valueA;
        string g_valueB;


        /// <summary>
        /// Reconnects in a fixed order: the channel is rebuilt first and the stored login is then
        /// sent on it. The contract requires a session, so a new channel opens a new one, and the
        /// login runs on it before any retried call. A login result of 1 is raised as a
        /// COMException carrying the server's error text, and that exception also ends the caller's
        /// retry. Any other result lets the caller repeat its call.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// Stores the values before the channel is created so a later reconnect reuses them.
        /// Calling this again aborts the old channel before it is replaced.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            if (com != null)
                ((IClientChannel)com).Abort();
            // Only the wrapper's Channel is kept as the proxy; the wrapper object itself is not
            // stored.
            com = new ServiceWrapper<KGnKloadBD.ServiceReference.IKGnKloadWCF>(valueA, valueB).Channel;
        }

        #region Midas.IAppServer Implementation

        /// <summary>
        /// On a CommunicationException, this reconnects, logs in again and sends the update a
        /// second time. A timeout reconnects but raises the error, as the server may have applied
        /// the update. A second failure is not caught and reaches the caller as it is. A
        /// null result goes back as DBNull so the COM caller gets a variant value.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object resultado;
            try
            {
                resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resultado == null)
                    return DBNull.Value;
                else
                    return resultado;
            }
            catch (System.ServiceModel.FaultException excepcion)
            {
                // A fault carries the server's own message, so only that text is passed on,
                // without the type name added in the other cases.
                throw new COMException(excepcion.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The call is repeated with the same arguments on the rebuilt channel, so
                // ErrorCount and OwnerData come from the second call.
                InicializaServer();
                resultado = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData); 
                if (resultado == null)
                    return DBNull.Value;
                else
                    return resultado;
            }
            catch (System.TimeoutException Excepcion)
            {
                InicializaServer();
                throw new COMException(Excepcion.GetType().FullName + Message);
            }
            catch (Exception excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + excepcion.Message);
            }
        }

        /// <summary>
        /// Params is normalized into the object array the contract needs. DBNull becomes "" and is
        /// wrapped, giving [""]; an object array such as [5, "A"] passes unchanged; any other
        /// single value, such as 7, becomes [7]. A null CommandText is sent as an empty string.
        /// Unlike AS_ApplyUpdates, a timeout here reconnects and repeats the read, just as a lost
        /// connection does.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
                CommandText = "";
            if (Params is DBNull)
                Params = "";
            object[] parms;

            if ((Params is object[]) && !(Params is DBNull))
                parms = (object[])Params;
            else
            {
                parms = new object[1];
                parms[0] = Params;
            }

            object resultado;
            try
            {
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parms, ref OwnerData);
                // Params is reset to "" after each successful call, so the COM caller does not get
                // back the array the server may have changed through the ref argument.
                Params = "";
                return resultado;
            }
            catch (System.ServiceModel.FaultException excepcion)
            {
                throw new COMException(excepcion.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parms, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (System.TimeoutException )
            {
                InicializaServer();
                resultado = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parms, ref OwnerData);
                Params = "";
                return resultado;
            }
            catch (Exception excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + excepcion.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] parms;

            // Data must be DBNull, which is sent as [""], or an object array. The cast is outside
            // the try, so any other value raises an InvalidCastException that is not turned into a
            // COMException.
            if (!(Data is DBNull))
                parms = (object[])Data;
            else
            {
                parms = new object[1];
                parms[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, parms);
            }
            catch (System.ServiceModel.FaultException excepcion)
            {
                throw new COMException(excepcion.Message);
            }
            catch (System.ServiceModel.CommunicationException )
            {
                // The call is repeated once on the rebuilt channel; if it fails again, that
                // exception reaches the COM client as it is.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, parms);
            } 
            catch (System.TimeoutException Excepcion)
            {
                // A timeout is raised without a reconnect, unlike the lost connection above; the
                // same holds in AS_GetProviderNames, AS_GetParams and AS_RowRequest.
                throw new COMException(Excepcion.GetType().FullName + Message);
            }
            catch (Exception excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + excepcion.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException excepcion)
            {
                throw new COMException(excepcion.Message);
            }
            catch (System.ServiceModel.CommunicationException )
            {
                // A lost connection is handled as in AS_DataRequest: the channel is rebuilt, the
                // login is replayed and the call runs once more.
                InicializaServer();
                return com.AS_GetProviderNames();
            }            
            catch (System.TimeoutException Excepcion)
            {
                throw new COMException(Excepcion.GetType().FullName + Message);
            }
            catch (Exception excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + excepcion.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException excepcion)
            {
                throw new COMException(excepcion.Message);
            }
            catch (System.ServiceModel.CommunicationException )
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException Excepcion)
            {
                throw new COMException(Excepcion.GetType().FullName + Message);
            }
            catch (Exception excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + excepcion.Message);
            }
        }

        /// <summary>
        /// Row is passed on as it is, with no array conversion, unlike Data in AS_DataRequest.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData); 
            }
            catch (System.ServiceModel.FaultException excepcion)
            {
                throw new COMException(excepcion.Message);
            }
            catch (System.ServiceModel.CommunicationException )
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException Excepcion)
            {
                throw new COMException(Excepcion.GetType().FullName + Message);
            }
            catch (Exception excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + excepcion.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException excepcion)
            {
                throw new COMException(excepcion.Message);
            }
            catch (System.ServiceModel.CommunicationException excepcion)
            {
                // AS_Execute is the only IAppServer method that does not reconnect on a lost
                // connection. The error is raised with its message alone, and the channel is left
                // as it is.
                throw new COMException(excepcion.Message);
            }
            catch (System.TimeoutException Excepcion)
            {
                throw new COMException(Excepcion.GetType().FullName + Message);
            }
            catch (Exception excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + excepcion.Message);
            }
        }

        #endregion

        #region IKGnKload Members

        /// <summary>
        /// Returns the server's result code, and InicializaServer treats 1 as a failed login. A
        /// lost connection or timeout does not throw: both return 0, set p_data_out to 0 and put
        /// the exception text in p_txtError, so the client gets that error only through this text.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the cast and the call, so even a login that fails is
                // the one InicializaServer replays later.
                g_data_in = p_data_in;
                // A value that is not an object array fails here, and the catch-all returns it as
                // a COMException carrying only its message.
                object[] pDataIN = (object[])p_data_in;
                object[] pDataOUT;
                int resultado = com.ProgramLogin(pDataIN, out pDataOUT, out p_txtError);

                p_data_out = pDataOUT;
                return resultado;
            }
            catch (System.ServiceModel.FaultException excepcion)
            {
                throw new COMException(excepcion.Message);
            }
            catch (System.ServiceModel.CommunicationException excepcion)
            {
                p_data_out = 0;
                p_txtError = excepcion.Message;
                return 0;
            }
            catch (System.TimeoutException Excepcion)
            {
                p_data_out = 0;
                p_txtError = Excepcion.Message;
                return 0;
            }
            catch (Exception excepcion)
            {
                throw new COMException(excepcion.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
        
            object[] pDataDLL;
            // DBNull input is sent as [""]. Any other value that is not an object array fails the
            // cast before the try, so that error is not turned into a COMException.
            if((pDataIN is DBNull))
            {
                pDataDLL=new object[1];
                pDataDLL[0]="";
            }
            else
            pDataDLL = (object[])pDataIN;

            try
            {
                object[] pDataDLL2;
                int resultado = com.Generic(pDataDLL, out pDataDLL2);
                pDataOUT = pDataDLL2;
                return resultado;
            }
            catch (System.ServiceModel.FaultException excepcion)
            {
                throw new COMException(excepcion.Message);
            }
            catch (System.ServiceModel.CommunicationException excepcion)
            {
                // Neither a lost connection nor a timeout leads to a reconnect here or in the
                // methods below, except EjecutarSQL; both report the type name and the fixed text.
                throw new COMException(excepcion.GetType().FullName + Message);
            }
            catch (System.TimeoutException Excepcion)
            {
                throw new COMException(Excepcion.GetType().FullName + Message);
            }
            catch (Exception excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + excepcion.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException excepcion)
            {
                throw new COMException(excepcion.Message);
            }
            catch (System.ServiceModel.CommunicationException excepcion)
            {
                // From here on, the communication, timeout and general cases join the type name
                // and the text with two spaces.
                throw new COMException(excepcion.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException Excepcion)
            {
                throw new COMException(Excepcion.GetType().FullName + "  " + Message);
            }
            catch (Exception excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + "  " + excepcion.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // pStCodProg is sent as it is; a null or empty code is not checked here.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException excepcion)
            {
                throw new COMException(excepcion.Message);
            }
            catch (System.ServiceModel.CommunicationException excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException Excepcion)
            {
                throw new COMException(Excepcion.GetType().FullName + "  " + Message);
            }
            catch (Exception excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + "  " + excepcion.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams
            , string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a pArrPrograma that is not an array becomes a
                // COMException naming InvalidCastException, while a null one is sent on as null.
                object[] arrPrograma = (object[])pArrPrograma;
                object[] parOut;
                com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out parOut);
                // pDataOUT gets a value only when the call succeeds, because every failure path
                // throws.
                pDataOUT = parOut;
            }
            catch (System.ServiceModel.FaultException excepcion)
            {
                throw new COMException(excepcion.Message);
            }
            catch (System.ServiceModel.CommunicationException excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException Excepcion)
            {
                throw new COMException(Excepcion.GetType().FullName + "  " + Message);
            }
            catch (Exception excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + "  " + excepcion.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The input is handled like pArrPrograma above: a null input is sent as null, and
                // a value that is not an array is reported through the catch-all.
                object[] aParIn = (object[])pDataIN;
                // The server's integer result is returned unchanged.
                return com.GenerarRMT(aParIn);
            }
            catch (System.ServiceModel.FaultException excepcion)
            {
                throw new COMException(excepcion.Message);
            }
            catch (System.ServiceModel.CommunicationException excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException Excepcion)
            {
                throw new COMException(Excepcion.GetType().FullName + "  " + Message);
            }
            catch (Exception excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + "  " + excepcion.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // The array is passed on as it is; nothing comes back apart from a possible error.
                object[] aParIn = (object[])pDataIN;
                com.AsignaEmpresa(aParIn);
            }
            catch (System.ServiceModel.FaultException excepcion)
            {
                throw new COMException(excepcion.Message);
            }
            catch (System.ServiceModel.CommunicationException excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException Excepcion)
            {
                throw new COMException(Excepcion.GetType().FullName + "  " + Message);
            }
            catch (Exception excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + "  " + excepcion.Message);
            }
        }

        /// <summary>
        /// Like the update methods, this reconnects once on a lost connection and runs the
        /// statement again; a timeout reconnects and raises the error without running it again.
        /// The input is cast again only because the arrays are locals, and an error on the retry
        /// is not wrapped.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] aParIn;
            object[] aParOut;
            int resultado;
            try
            {
                // Because the cast is inside the try, an input that is not an array reaches the
                // catch-all and is reported with its type name.
                aParIn = (object[])pDataIN;
                resultado = com.EjecutarSQL(aParIn, out aParOut, out pStError);
                pDataOUT = aParOut;
                return resultado;
            }
            catch (System.ServiceModel.FaultException excepcion)
            {
                throw new COMException(excepcion.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                aParIn= (object[])pDataIN;
                resultado = com.EjecutarSQL(aParIn, out aParOut, out pStError);
                pDataOUT = aParOut;
                return resultado;
            }
            catch (System.TimeoutException Excepcion)
            {
                InicializaServer();
                throw new COMException(Excepcion.GetType().FullName + "  " + Message);
            }
            catch (Exception excepcion)
            {
                throw new COMException(excepcion.GetType().FullName + "  " + excepcion.Message);
            }
        }

        #endregion
        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        #region IDisposable Members

      

        public void Dispose()
        {
            if (com != null)
            {
                // A faulted channel is aborted rather than closed, because WCF does not allow an
                // orderly close of a faulted channel and Close would throw.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }

        #endregion
    }

}
