// Stand-in for the application server's WCF service, for running and testing the library here.
// It computes its answers from what it receives and prints one line a call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmLiqrdBD.ServiceReference;

namespace KNmLiqrdWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class KNmLiqrdWCF : IKNmLiqrdWCF
    {
        // The rows of each provider are kept for the life of the process, so a new session sees them.
        static Dictionary<String, List<object>> g_registros = new Dictionary<String, List<object>>();

        Dictionary<String, object> g_params = new Dictionary<String, object>();
        bool g_login = false;

        #region Registro de llamadas
        static String Texto(object valor)
        {
            object[] arreglo = valor as object[];
            if (arreglo != null)
                return "[" + String.Join(", ", arreglo.Select(Texto)) + "]";
            if (valor is String)
                return "\"" + valor + "\"";
            return Convert.ToString(valor);
        }

        void Llamada(String operacion, params object[] argumentos)
        {
            Console.WriteLine(operacion + "(" + String.Join(", ", argumentos.Select(Texto)) + ")");
            if (!g_login)
                throw new FaultException("La sesión no ha iniciado: falta el login");
        }
        #endregion

        #region AppServer
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Llamada("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (g_registros)
            {
                if (!g_registros.ContainsKey(ProviderName))
                    g_registros[ProviderName] = new List<object>();
                g_registros[ProviderName].Add(Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Llamada("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            object[] filas;
            lock (g_registros)
            {
                List<object> lista;
                filas = g_registros.TryGetValue(ProviderName, out lista) ? lista.ToArray() : new object[0];
            }
            if (Count >= 0 && filas.Length > Count)
                filas = filas.Take(Count).ToArray();
            RecsOut = filas.Length;
            return filas;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Llamada("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Llamada("AS_GetProviderNames");
            lock (g_registros)
            {
                return String.Join(",", g_registros.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Llamada("AS_GetParams", ProviderName, OwnerData);
            object valor;
            return g_params.TryGetValue(ProviderName, out valor) ? valor : null;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Llamada("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Llamada("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            g_params[ProviderName] = Params;
        }
        #endregion

        #region KNmC53
        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin(" + Texto(pDataIN) + ")");
            pDataOUT = null;
            if (pDataIN == null || pDataIN.Length == 0 || String.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pStError = "Login rechazado: falta el usuario";
                return 1;
            }
            g_login = true;
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Llamada("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Llamada("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Llamada("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Llamada("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = new object[] { pArrPrograma, pStParams, pStTipUsua, pStCodUsua };
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Llamada("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Llamada("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Llamada("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
        #endregion
    }
}
