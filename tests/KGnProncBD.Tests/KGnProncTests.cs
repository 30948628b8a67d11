using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using KGnProncBD;
using KGnProncWCF;
using Xunit;

namespace KGnProncBD.Tests
{
    /// <summary>
    /// Drives KGnPronc as the COM client does, against the stand-in application server started in
    /// process on a free loopback port. The second server ends a session after one idle second.
    /// </summary>
    public class KGnProncTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the listener take any free port, and Puerto reads back the one it was given.
        /// </summary>
        private readonly Servidor servidor = Iniciar(600);
        /// <summary>
        /// Its one-second receive timeout makes this server close any connection idle for a second.
        /// </summary>
        private readonly Servidor corto = Iniciar(1);

        private static Servidor Iniciar(int segundos)
        {
            Servidor iniciado = new Servidor(0, segundos);
            iniciado.Iniciar();
            return iniciado;
        }

        /// <summary>
        /// The login result is not checked. With an empty clave the login returns 1 and the session
        /// keeps no user, so the server refuses each later call on it.
        /// </summary>
        private static KGnPronc Conectar(Servidor en, string clave = "secreto")
        {
            KGnPronc pronc = new KGnPronc();
            pronc.Set_Appserver("127.0.0.1", en.Puerto.ToString());
            pronc.ProgramLogin(new object[] { "ana", clave }, out object datos, out string error);
            return pronc;
        }

        /// <summary>
        /// Waits until the short server has ended every idle session.
        /// </summary>
        private static void EsperarInactividad()
        {
            // 1600 ms passes the one-second receive timeout with room for the server's thread to
            // close the socket.
            Thread.Sleep(1600);
        }

        public void Dispose()
        {
            servidor.Detener();
            corto.Detener();
        }

        #region Operaciones

        [Fact]
        public void ProgramLoginDevuelveElUsuarioYLaSesion()
        {
            KGnPronc pronc = new KGnPronc();
            pronc.Set_Appserver("127.0.0.1", servidor.Puerto.ToString());

            int resultado = pronc.ProgramLogin(new object[] { "ana", "secreto" }, out object datos, out string error);

            Assert.Equal(0, resultado);
            Assert.Equal("ana", ((object[])datos)[0]);
            Assert.IsType<int>(((object[])datos)[1]);
            Assert.Equal("", error);
        }

        [Fact]
        public void GenericDevuelveLaEntrada()
        {
            int resultado = Conectar(servidor).Generic(new object[] { "a", 2 }, out object datos);

            Assert.Equal(2, resultado);
            Assert.Equal(new object[] { "a", 2 }, (object[])datos);
        }

        [Fact]
        public void BuscarFechaServidorDevuelveLaFechaDelServidor()
        {
            DateTime fecha = Conectar(servidor).BuscarFechaServidor();

            Assert.InRange(fecha, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasLlegaAlServidor()
        {
            Conectar(servidor).ActualizarSalidas("P01");

            // The server logs a call before running it and logs the session end only when the
            // connection closes, so the last line is this call with its quoted code.
            Assert.EndsWith("ActualizarSalidas \"P01\"", servidor.Registro.Last());
        }

        [Fact]
        public void BuscarPathProgramaArregloDevuelveUnPathPorPrograma()
        {
            Conectar(servidor).BuscarPathProgramaArreglo(new object[] { "P01", "P02" }, "x", "A", "ana", out object datos);

            Assert.Equal(new object[] { "/P01/x", "/P02/x" }, (object[])datos);
        }

        [Fact]
        public void GenerarRMTDevuelveElResultadoDelServidor()
        {
            Assert.Equal(3, Conectar(servidor).GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AsignaEmpresaCambiaLaEmpresaDeLaSesion()
        {
            KGnPronc pronc = Conectar(servidor);

            pronc.AsignaEmpresa(new object[] { "01" });
            pronc.BuscarPathProgramaArreglo(new object[] { "P01" }, "x", "A", "ana", out object datos);

            Assert.Equal("01/P01/x", ((object[])datos)[0]);
        }

        [Fact]
        public void EjecutarSQLDevuelveLasSentencias()
        {
            int resultado = Conectar(servidor).EjecutarSQL(new object[] { "SELECT 1" }, out object datos, out string error);

            Assert.Equal(0, resultado);
            Assert.Equal(new object[] { "SELECT 1" }, (object[])datos);
            Assert.Equal("", error);
        }

        [Fact]
        public void AS_GetRecordsDevuelveLoAplicado()
        {
            KGnPronc pronc = Conectar(servidor);
            object owner = "o";
            object parametros = new object[] { "p" };

            object aplicado = pronc.AS_ApplyUpdates("Aplicar", new object[] { "Ana", "Luis" }, 0, out int errores, ref owner);
            object registros = pronc.AS_GetRecords("Aplicar", -1, out int cantidad, 0, "", ref parametros, ref owner);

            Assert.Equal(DBNull.Value, aplicado);
            Assert.Equal(0, errores);
            Assert.Equal(new object[] { "Ana", "Luis" }, (object[])registros);
            Assert.Equal(2, cantidad);
            Assert.Equal("o", owner);
        }

        [Fact]
        public void AS_GetParamsDevuelveLoEjecutado()
        {
            KGnPronc pronc = Conectar(servidor);
            object parametros = new object[] { "p", 1 };
            object owner = null;

            pronc.AS_Execute("Ejecutar", "UPDATE", ref parametros, ref owner);

            Assert.Equal(new object[] { "p", 1 }, (object[])pronc.AS_GetParams("Ejecutar", ref owner));
            // Names come back as one sorted, comma-joined string holding all providers in the
            // process, so only membership is checked.
            Assert.Contains("Ejecutar", ((string)pronc.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void AS_DataRequestYAS_RowRequestDevuelvenLaEntrada()
        {
            KGnPronc pronc = Conectar(servidor);
            object owner = null;

            Assert.Equal(new object[] { "d" }, (object[])pronc.AS_DataRequest("Datos", new object[] { "d" }));
            Assert.Equal("fila", pronc.AS_RowRequest("Datos", "fila", 0, ref owner));
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            KGnPronc pronc = Conectar(servidor);
            KGnPronc inactivo = Conectar(corto);

            pronc.Dispose();
            EsperarInactividad();
            // The short server already ended this session for inactivity, and disposing it must
            // not throw for the test to pass.
            inactivo.Dispose();

            Assert.Throws<COMException>(() => pronc.GenerarRMT(new object[] { "a" }));
        }

        #endregion

        #region Reglas y errores

        [Fact]
        public void UnFaultDelServidorLlegaComoCOMException()
        {
            // The empty password makes the login fail, so the session has no user and the server
            // answers GenerarRMT with a SOAP fault.
            KGnPronc pronc = Conectar(servidor, "");

            COMException ex = Assert.Throws<COMException>(() => pronc.GenerarRMT(new object[] { "a" }));

            Assert.Equal("La sesión no tiene login", ex.Message);
        }

        [Fact]
        public void ProgramLoginRechazadoSinServidorOConEntradaInvalida()
        {
            KGnPronc pronc = new KGnPronc();
            pronc.Set_Appserver("127.0.0.1", servidor.Puerto.ToString());

            Assert.Equal(1, pronc.ProgramLogin(new object[] { "ana", "" }, out object datos, out string error));
            Assert.Equal("Falta la clave", error);
            // A single string where an object array is expected is rejected as a COMException.
            Assert.Throws<COMException>(() => pronc.ProgramLogin("ana", out datos, out error));

            string puerto = corto.Puerto.ToString();
            // Stopping the short server leaves its port closed, so the next login cannot connect.
            // It is expected to return 1, datos 0 and an error naming host and port.
            corto.Detener();
            pronc.Set_Appserver("127.0.0.1", puerto);
            Assert.Equal(1, pronc.ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error));
            Assert.Equal(0, datos);
            Assert.Contains("127.0.0.1:" + puerto, error);
        }

        [Fact]
        public void TrasLaInactividadReconectaDondeElCodigoLoDice()
        {
            KGnPronc sql = Conectar(corto);
            KGnPronc registros = Conectar(corto);
            KGnPronc aplicar = Conectar(corto);
            KGnPronc generic = Conectar(corto);
            KGnPronc ejecutar = Conectar(corto);
            KGnPronc rechazado = Conectar(corto);
            rechazado.ProgramLogin(new object[] { "ana", "" }, out object datos, out string error);
            object owner = null;
            object parametros = "";
            aplicar.AS_ApplyUpdates("Inactivo", new object[] { "a" }, 0, out int errores, ref owner);

            EsperarInactividad();

            // EjecutarSQL, AS_GetRecords and AS_ApplyUpdates are expected to succeed after the
            // server closed their sessions. AS_GetRecords finds "a" because the provider data
            // outlived the session.
            Assert.Equal(0, sql.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])datos);
            Assert.Equal(new object[] { "a" }, (object[])registros.AS_GetRecords("Inactivo", -1, out int cantidad, 0, "", ref parametros, ref owner));
            Assert.Equal(DBNull.Value, aplicar.AS_ApplyUpdates("Inactivo", new object[] { "b" }, 0, out errores, ref owner));
            // Generic and AS_Execute are expected to fail instead, Generic with an inactivity
            // message.
            Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => generic.Generic(new object[] { "a" }, out datos)).Message);
            Assert.Throws<COMException>(() => ejecutar.AS_Execute("Inactivo", "", ref parametros, ref owner));
            Assert.Equal("Falta la clave", Assert.Throws<COMException>(() => rechazado.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error)).Message);
        }

        [Fact]
        public void DBNullSeEnviaComoVacio()
        {
            KGnPronc pronc = Conectar(servidor);
            object parametros = DBNull.Value;
            object owner = null;

            // DBNull.Value reaches the server as a one-element array holding an empty string, so
            // Generic counts 1 and echoes {""}.
            Assert.Equal(1, pronc.Generic(DBNull.Value, out object datos));
            Assert.Equal(new object[] { "" }, (object[])datos);
            Assert.Equal(new object[] { "" }, (object[])pronc.AS_DataRequest("Vacio", DBNull.Value));
            pronc.AS_GetRecords("Vacio", -1, out int cantidad, 0, null, ref parametros, ref owner);
            // The log line shows what went over the wire: the null CommandText as "", the DBNull
            // Params as {""} and the null OwnerData as null.
            Assert.EndsWith("AS_GetRecords \"Vacio\" -1 0 \"\" {\"\"} null", servidor.Registro.Last());
            // The ref Params is expected back as an empty string.
            Assert.Equal("", parametros);
        }

        #endregion
    }
}
