/*
 * Drives KGnKload against the in-process KGnKloadWCF host. The constructor finds a free loopback
 * port by starting a TcpListener on port 0 and stopping it, opens the host on that port and points
 * KGnKload at it; Dispose aborts the host. Login performs the "ana" login that most tests need
 * first, because the server faults any call made without a session. Reiniciar reopens the host on
 * the same port, which drops the client's session but keeps the static packet store. Server faults
 * and lost channels are expected to reach the caller as COMException.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KGnKloadBD.Tests
{
    /// <summary>
    /// Each test hosts the stand-in server on a free port of localhost and goes through KGnKload as
    /// a COM caller would.
    /// </summary>
    public class KGnKloadTests : IDisposable
    {
        readonly int puerto;
        ServiceHost host;
        readonly KGnKload kgnkload = new KGnKload();
        /// <summary>
        /// OwnerData and the record or error count are shared by the IAppServer calls through ref
        /// and out.
        /// </summary>
        object propietario;
        int cuenta;

        public KGnKloadTests()
        {
            // Port 0 lets the system pick a free port; stopping the listener frees it so the host
            // can open on it.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = AppServer.KGnKloadWCF.Abrir(puerto);
            kgnkload.Set_Appserver("localhost", puerto.ToString());
        }

        public void Dispose()
        {
            // Abort ends the host at once, without waiting for open sessions.
            host.Abort();
        }

        object[] Login()
        {
            object salida;
            string error;
            // The server fills the output with the user and its session id, so element 0 is "ana".
            Assert.Equal(0, kgnkload.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
            return (object[])salida;
        }

        /// <summary>
        /// Drops every session of the client, as a server restart or an idle timeout would.
        /// </summary>
        void Reiniciar()
        {
            // The client's address stays valid because the port is reused, but its session is
            // gone. The packets and commands live in static dictionaries, so they survive.
            host.Close();
            host = AppServer.KGnKloadWCF.Abrir(puerto);
        }

        [Fact]
        public void ProgramLoginDevuelveLosDatosOElError()
        {
            Assert.Equal("ana", Login()[0]);
            object salida;
            string error;
            // An empty password gives code 1, with the message in error.
            Assert.Equal(1, kgnkload.ProgramLogin(new object[] { "ana", "" }, out salida, out error));
            Assert.Equal("Falta la contraseña", error);
        }

        [Fact]
        public void GenericLlevaLaEmpresaAsignada()
        {
            Login();
            kgnkload.AsignaEmpresa(new object[] { "E01" });
            object salida;
            // The server returns pDataIN.Length, here 2, and prepends the user and the company,
            // giving { "ana", "E01", "a", 5 }.
            Assert.Equal(2, kgnkload.Generic(new object[] { "a", 5 }, out salida));
            Assert.Equal(new object[] { "ana", "E01", "a", 5 }, (object[])salida);
        }

        [Fact]
        public void BuscarFechaServidorDaLaHoraDelServidor()
        {
            // Server and test read the same machine clock, so a one-minute window covers the
            // call's own time.
            Assert.InRange(kgnkload.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasLlegaAlServidor()
        {
            // Before any login, the server's session check faults.
            Assert.Throws<COMException>(() => kgnkload.ActualizarSalidas("NOMINA"));
            Login();
            kgnkload.ActualizarSalidas("NOMINA");
        }

        [Fact]
        public void BuscarPathProgramaArregloDaUnPathPorPrograma()
        {
            Login();
            object salida;
            kgnkload.BuscarPathProgramaArreglo(new object[] { "nomina", "ventas" }, "-e", "A", "ana", out salida);
            // Each program name gets ".exe " followed by the parameters.
            Assert.Equal(new object[] { "nomina.exe -e", "ventas.exe -e" }, (object[])salida);
        }

        [Fact]
        public void GenerarRMTCuentaLoRecibido()
        {
            Login();
            Assert.Equal(3, kgnkload.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQLDevuelveElResultado()
        {
            Login();
            object salida;
            string error;
            Assert.Equal(0, kgnkload.EjecutarSQL(new object[] { "select 1" }, out salida, out error));
            Assert.Equal(new object[] { "select 1", "ana" }, (object[])salida);
        }

        [Fact]
        public void LlamadasDeDatosIAppServer()
        {
            Login();
            object parametros = null;
            // The server returns null, and the expected DBNull.Value shows KGnKload hands it to
            // the caller that way.
            Assert.Equal(DBNull.Value, kgnkload.AS_ApplyUpdates("datos", new byte[] { 1, 2, 3 }, 0, out cuenta, ref propietario));
            // RecsOut is the packet's byte length, so 3.
            Assert.Equal(new byte[] { 1, 2, 3 }, kgnkload.AS_GetRecords("datos", -1, out cuenta, 0, "", ref parametros, ref propietario));
            Assert.Equal(3, cuenta);
            // Names come as one comma-joined string from the static store, which other tests may
            // also have filled, hence Contains.
            Assert.Contains("datos", ((string)kgnkload.AS_GetProviderNames()).Split(','));
            // The command text stored here is what AS_GetParams returns for the same provider.
            kgnkload.AS_Execute("datos", "update t", ref parametros, ref propietario);
            Assert.Equal("update t", kgnkload.AS_GetParams("datos", ref propietario));
            Assert.Equal("fila", kgnkload.AS_RowRequest("datos", "fila", 0, ref propietario));
            Assert.Equal("d", kgnkload.AS_DataRequest("datos", new object[] { "d" }));
        }

        [Fact]
        public void ReconectaYRepiteElLoginTrasPerderLaConexion()
        {
            Login();
            object salida, parametros = null;
            string error;
            kgnkload.AS_ApplyUpdates("reconexion", new byte[] { 9 }, 0, out cuenta, ref propietario);
            Reiniciar();
            // Mono reports the lost session as a timeout: the server may have run the statement or
            // applied the delta, so they reconnect and are not sent again.
            Assert.Throws<COMException>(() => kgnkload.EjecutarSQL(new object[] { "select 2" }, out salida, out error));
            // The retry answers with "ana" as user, which needs a session, so the failed call left
            // a new logged-in one behind.
            Assert.Equal(0, kgnkload.EjecutarSQL(new object[] { "select 2" }, out salida, out error));
            Assert.Equal(new object[] { "select 2", "ana" }, (object[])salida);
            Reiniciar();
            Assert.Throws<COMException>(() => kgnkload.AS_ApplyUpdates("reconexion", new byte[] { 8 }, 0, out cuenta, ref propietario));
            Reiniciar();
            // The packet { 9 } stored before the restarts is still there, so the failed delta { 8
            // } was not applied, and this read succeeds after a restart.
            Assert.Equal(new byte[] { 9 }, kgnkload.AS_GetRecords("reconexion", -1, out cuenta, 0, "", ref parametros, ref propietario));
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            kgnkload.Dispose();
            // After Dispose, a call that needs no session still fails.
            Assert.Throws<COMException>(() => kgnkload.BuscarFechaServidor());
        }

        [Fact]
        public void AjustaLaEntradaParaElServicio()
        {
            Login();
            object salida, parametros = DBNull.Value;
            // DBNull as input arrives as the one-element array { "" }. The code is therefore 1,
            // and the output is { "ana", null, "" }, since no company was assigned.
            Assert.Equal(1, kgnkload.Generic(DBNull.Value, out salida));
            Assert.Equal("", ((object[])salida)[2]);
            // DBNull as Data arrives as { "" }, whose first element the server returns.
            Assert.Equal("", kgnkload.AS_DataRequest("datos", DBNull.Value));
            kgnkload.AS_ApplyUpdates("entrada", new byte[] { 4 }, 0, out cuenta, ref propietario);
            // A null CommandText and DBNull Params are accepted.
            Assert.Equal(new byte[] { 4 }, kgnkload.AS_GetRecords("entrada", -1, out cuenta, 0, null, ref parametros, ref propietario));
            parametros = new object[] { "p" };
            kgnkload.AS_GetRecords("entrada", -1, out cuenta, 0, "", ref parametros, ref propietario);
            // The server leaves Params untouched, yet KGnKload hands it back as "" instead of the
            // array passed in.
            Assert.Equal("", parametros);
        }

        [Fact]
        public void LosFallosLleganComoCOMException()
        {
            Login();
            // The fault's message reaches the COMException unchanged.
            Assert.Equal("Falta el código del programa", Assert.Throws<COMException>(() => kgnkload.ActualizarSalidas("")).Message);
            object parametros = null;
            Assert.Contains("nadie", Assert.Throws<COMException>(() => kgnkload.AS_GetRecords("nadie", -1, out cuenta, 0, "", ref parametros, ref propietario)).Message);
            Reiniciar();
            // After a restart, this data call fails rather than going through.
            Assert.Throws<COMException>(() => kgnkload.AS_Execute("datos", "x", ref parametros, ref propietario));
            kgnkload.Set_Appserver("localhost", puerto.ToString());
            // Under Mono a channel that never called sees a closed host as a reset socket, not as
            // the timeout that a lost session gives, so one call comes first.
            kgnkload.BuscarFechaServidor();
            // With the host closed and not reopened, ProgramLogin does not throw: it returns 0,
            // puts 0 in salida and a message in error.
            host.Close();
            object salida;
            string error;
            Assert.Equal(0, kgnkload.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
            Assert.Equal(0, salida);
            Assert.NotEmpty(error);
        }
    }
}
