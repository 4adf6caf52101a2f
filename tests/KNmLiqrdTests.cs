using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmLiqrdBD.Tests
{
    /// <summary>
    /// Drives KNmLiqrd as the desktop client does, against the application server's stand-in.
    /// </summary>
    public class KNmLiqrdTests : IDisposable
    {
        /// <summary>
        /// Expected end of a COMException's message when a call is lost with its session or times
        /// out and is not sent again.
        /// </summary>
        const String Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        readonly Servidor servidor = new Servidor();
        readonly KNmLiqrd kNmLiqrd = new KNmLiqrd();
        /// <summary>
        /// Passed by ref to every provider call of a test, so what one call hands back is what the
        /// next one sends.
        /// </summary>
        object ownerData = null;

        public void Dispose()
        {
            servidor.Dispose();
        }

        Midas.IAppServer AppServer
        {
            get { return kNmLiqrd; }
        }

        void Conectar(object usuario)
        {
            object datosLogin;
            string txtError;
            kNmLiqrd.Set_Appserver("localhost:" + servidor.Puerto, "KNmLiqrdWCF");
            kNmLiqrd.ProgramLogin(new object[] { usuario }, out datosLogin, out txtError);
        }

        object[] Leer(String provider, ref object parametros)
        {
            int recsOut;
            object[] registros = (object[])AppServer.AS_GetRecords(provider, -1, out recsOut, 0, null, ref parametros, ref ownerData);
            Assert.Equal(registros.Length, recsOut);
            return registros;
        }

        /// <summary>
        /// Pauses the stand-in and gives the channel a time-out of one second, so the next call
        /// times out.
        /// </summary>
        void Pausar()
        {
            // The time-out is set on the channel KNmLiqrd holds right now, so Pausar goes after
            // the connection it should affect; a stopped process never answers, and without the
            // short time-out the call would wait out the channel's default.
            object com = typeof(KNmLiqrd).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(kNmLiqrd);
            ((IContextChannel)com).OperationTimeout = TimeSpan.FromSeconds(1);
            servidor.Pausar();
        }

        [Fact]
        public void ConnectsAndLogsInOrIsRefused()
        {
            object datosLogin;
            string txtError;
            kNmLiqrd.Set_Appserver("localhost:" + servidor.Puerto, "KNmLiqrdWCF");
            Assert.Equal(1, kNmLiqrd.ProgramLogin(new object[] { "" }, out datosLogin, out txtError));
            Assert.Equal("Login rechazado: falta el usuario", txtError);
            Assert.Equal(0, kNmLiqrd.ProgramLogin(new object[] { "ana" }, out datosLogin, out txtError));
            Assert.Equal(new object[] { "ana" }, datosLogin);
            Assert.Equal("", txtError);

            // With the server killed and not restarted, the test expects login to give 0 with
            // datosLogin 0 and a non-empty txtError rather than an exception.
            servidor.Detener();
            kNmLiqrd.Set_Appserver("localhost:" + servidor.Puerto, "KNmLiqrdWCF");
            Assert.Equal(0, kNmLiqrd.ProgramLogin(new object[] { "ana" }, out datosLogin, out txtError));
            Assert.Equal(0, datosLogin);
            Assert.NotEmpty(txtError);
        }

        [Fact]
        public void AppliesReadsAndListsProviders()
        {
            Conectar("ana");
            int errorCount;
            Assert.Equal(DBNull.Value, AppServer.AS_ApplyUpdates("Empleados", new object[] { 1, "ana" }, 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);

            object parametros = DBNull.Value;
            Assert.Equal(new object[] { new object[] { 1, "ana" } }, Leer("Empleados", ref parametros));
            Assert.Equal("", parametros);
            // Esperar matches a prefix of the printed line: the null CommandText arrives as an
            // empty string and DBNull params as an array of one empty string; after either call
            // parametros comes back as an empty string.
            servidor.Esperar("AS_GetRecords(\"Empleados\", -1, 0, \"\", [\"\"]");
            parametros = 5;
            Leer("Empleados", ref parametros);
            Assert.Equal("", parametros);
            servidor.Esperar("AS_GetRecords(\"Empleados\", -1, 0, \"\", [5]");

            Assert.Equal("Empleados", AppServer.AS_GetProviderNames());
        }

        [Fact]
        public void ExecutesAndReadsParams()
        {
            Conectar("ana");
            object parametros = new object[] { "anio", 2026 };
            AppServer.AS_Execute("Nomina", "LIQUIDAR", ref parametros, ref ownerData);
            Assert.Equal(new object[] { "anio", 2026 }, AppServer.AS_GetParams("Nomina", ref ownerData));
        }

        [Fact]
        public void ProviderRequestsSendDBNullAsEmptyString()
        {
            Conectar("ana");
            // DBNull is sent as an array of one empty string and an object[] as it is; any other
            // value, such as 7, throws InvalidCastException.
            Assert.Equal(new object[] { "" }, AppServer.AS_DataRequest("Empleados", DBNull.Value));
            Assert.Equal(new object[] { 7 }, AppServer.AS_DataRequest("Empleados", new object[] { 7 }));
            Assert.Throws<InvalidCastException>(() => AppServer.AS_DataRequest("Empleados", 7));
            Assert.Equal(new object[] { 3 }, AppServer.AS_RowRequest("Empleados", new object[] { 3 }, 1, ref ownerData));

            object datos;
            // Generic wraps DBNull the same way, so the server counts one element, and a string
            // throws.
            Assert.Equal(1, kNmLiqrd.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "" }, datos);
            Assert.Throws<InvalidCastException>(() => kNmLiqrd.Generic("x", out datos));
        }

        [Fact]
        public void UtilityCallsAreForwarded()
        {
            Conectar("ana");
            object datos;
            string error;
            Assert.Equal(2, kNmLiqrd.Generic(new object[] { "a", 1 }, out datos));
            Assert.Equal(new object[] { "a", 1 }, datos);
            Assert.InRange(kNmLiqrd.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            kNmLiqrd.ActualizarSalidas("KNmC53");
            // A void call returns nothing to compare, so the test waits for the server to print
            // it.
            servidor.Esperar("ActualizarSalidas(\"KNmC53\")");
            kNmLiqrd.BuscarPathProgramaArreglo(new object[] { "KNmC53" }, "p", "A", "ana", out datos);
            Assert.Equal(new object[] { new object[] { "KNmC53" }, "p", "A", "ana" }, datos);
            Assert.Equal(3, kNmLiqrd.GenerarRMT(new object[] { 1, 2, 3 }));
            kNmLiqrd.AsignaEmpresa(new object[] { "E01" });
            servidor.Esperar("AsignaEmpresa([\"E01\"])");
            Assert.Equal(0, kNmLiqrd.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            Assert.Equal(new object[] { "SELECT 1" }, datos);
            Assert.Equal("", error);
        }

        [Fact]
        public void ReconnectsAfterDroppedSession()
        {
            Conectar("ana");
            // The restarted process has an empty store and refuses calls before login, so the
            // empty read shows the client logged in again on its own.
            servidor.Detener();
            servidor.Iniciar();
            object parametros = DBNull.Value;
            Assert.Empty(Leer("Empleados", ref parametros));

            servidor.Detener();
            servidor.Iniciar();
            object datos;
            string error;
            // After a second restart Generic is not sent again but fails with the inactivity text;
            // the next EjecutarSQL still succeeds on a renewed session.
            COMException ex = Assert.Throws<COMException>(() => kNmLiqrd.Generic(new object[] { 1 }, out datos));
            Assert.EndsWith(Inactividad, ex.Message);
            Assert.Equal(0, kNmLiqrd.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            Assert.Equal(new object[] { "SELECT 1" }, datos);

            // A write that times out may still be done by the server, so it is not sent again.
            Pausar();
            int errorCount;
            // The paused server never answers, so the write fails after one second with the
            // inactivity text.
            ex = Assert.Throws<COMException>(() => AppServer.AS_ApplyUpdates("Nomina", new object[] { 1 }, 0, out errorCount, ref ownerData));
            Assert.EndsWith(Inactividad, ex.Message);
            servidor.Detener();
            servidor.Iniciar();
            Conectar("ana");
            Pausar();
            ex = Assert.Throws<COMException>(() => kNmLiqrd.EjecutarSQL(new object[] { "UPDATE" }, out datos, out error));
            Assert.EndsWith(Inactividad, ex.Message);
        }

        [Fact]
        public void RefusedReplayRaisesServerText()
        {
            Conectar("ana");
            object datosLogin;
            string txtError;
            // This refused login is what the client replays after the restart, so the read fails
            // with the server's refusal text as its whole message.
            kNmLiqrd.ProgramLogin(new object[] { "" }, out datosLogin, out txtError);
            servidor.Detener();
            servidor.Iniciar();
            object parametros = DBNull.Value;
            COMException ex = Assert.Throws<COMException>(() => Leer("Empleados", ref parametros));
            Assert.Equal("Login rechazado: falta el usuario", ex.Message);
        }

        [Fact]
        public void ServerFaultBeforeLoginIsCOMException()
        {
            kNmLiqrd.Set_Appserver("localhost:" + servidor.Puerto, "KNmLiqrdWCF");
            COMException ex = Assert.Throws<COMException>(() => kNmLiqrd.BuscarFechaServidor());
            Assert.Equal("La sesión no ha iniciado: falta el login", ex.Message);
        }

        [Fact]
        public void DisposeClosesOrAbortsTheChannel()
        {
            Conectar("ana");
            kNmLiqrd.Dispose();
            Assert.Throws<COMException>(() => kNmLiqrd.BuscarFechaServidor());

            Conectar("ana");
            // With the server gone, calls keep throwing COMException, and the Dispose after them
            // must not throw.
            servidor.Detener();
            Assert.Throws<COMException>(() => kNmLiqrd.BuscarFechaServidor());
            Assert.Throws<COMException>(() => kNmLiqrd.BuscarFechaServidor());
            kNmLiqrd.Dispose();
        }
    }
}
