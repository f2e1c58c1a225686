// Stand-in for the application server behind IKGnKloadWCF: the real one can't be had here. It keeps
// the logged-in user and the company per session, and the MIDAS providers' data packets in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KGnKloadBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KGnKloadWCF : IKGnKloadWCF
    {
        /// <summary>
        /// Shared by all sessions of the process, as the database behind the real server would be.
        /// </summary>
        static readonly Dictionary<string, object> paquetes = new Dictionary<string, object>();
        static readonly Dictionary<string, string> comandos = new Dictionary<string, string>();
        string usuario;
        object empresa;

        static void Main(string[] args)
        {
            ServiceHost host = Abrir(int.Parse(args[0]));
            Console.WriteLine("Escuchando en " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(KGnKloadWCF));
            host.AddServiceEndpoint(typeof(IKGnKloadWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + puerto + "/IKGnKloadWCF");
            host.Open();
            return host;
        }

        void Sesion()
        {
            if (usuario == null)
                throw new FaultException("No hay sesión iniciada");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = string.IsNullOrEmpty(pDataIN[0] as string) ? "Falta el usuario"
                : string.IsNullOrEmpty(pDataIN[1] as string) ? "Falta la contraseña" : "";
            if (pStError != "")
                return 1;
            usuario = (string)pDataIN[0];
            pDataOUT = new object[] { usuario, OperationContext.Current.SessionId };
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Sesion();
            empresa = pDataIN[0];
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = new object[] { usuario, empresa }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Sesion();
            if (string.IsNullOrEmpty(pStCodProg))
                throw new FaultException("Falta el código del programa");
            Console.WriteLine("Salida de " + pStCodProg + " por " + usuario);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Sesion();
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Sesion();
            pDataOUT = null;
            pStError = string.IsNullOrEmpty(pDataIN[0] as string) ? "Falta la sentencia" : "";
            if (pStError != "")
                return 1;
            pDataOUT = new object[] { pDataIN[0], usuario };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Sesion();
            lock (paquetes)
                paquetes[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Sesion();
            object paquete;
            lock (paquetes)
                if (!paquetes.TryGetValue(ProviderName, out paquete))
                    throw new FaultException("Proveedor desconocido: " + ProviderName);
            RecsOut = ((byte[])paquete).Length;
            return paquete;
        }

        public object AS_GetProviderNames()
        {
            Sesion();
            lock (paquetes)
                return string.Join(",", paquetes.Keys);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Sesion();
            lock (paquetes)
                comandos[ProviderName] = CommandText;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Sesion();
            lock (paquetes)
                return comandos.ContainsKey(ProviderName) ? comandos[ProviderName] : null;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Sesion();
            return Row;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Sesion();
            return Data[0];
        }
    }
}
