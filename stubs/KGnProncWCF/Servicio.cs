// Stand-in for the application server: the operations of one session, computed from what the
// caller sends. Providers are kept in memory and shared by all sessions.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KGnProncBD.ServiceReference;

namespace KGnProncWCF
{
    /// <summary>
    /// One session of the stand-in. Servidor creates one per connection and refuses every
    /// operation but ProgramLogin while Usuario is null.
    /// </summary>
    public class Servicio : IKGnProncWCF
    {
        private static int ultimaSesion;
        /// <summary>
        /// Data and params of each provider, by ProviderName.
        /// </summary>
        private static readonly ConcurrentDictionary<string, object> datos = new ConcurrentDictionary<string, object>();
        private static readonly ConcurrentDictionary<string, object> parametros = new ConcurrentDictionary<string, object>();

        public int Sesion { get; } = Interlocked.Increment(ref ultimaSesion);
        public string Usuario { get; private set; }
        public string Empresa { get; private set; }

        #region Proveedores

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            datos[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            datos.TryGetValue(ProviderName, out object registros);
            RecsOut = registros is object[] arreglo ? arreglo.Length : (registros == null ? 0 : 1);
            return registros;
        }
        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Data;
        }
        public object AS_GetProviderNames()
        {
            return string.Join(",", datos.Keys.Union(parametros.Keys).OrderBy(nombre => nombre));
        }
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            parametros.TryGetValue(ProviderName, out object valores);
            return valores;
        }
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Row;
        }
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            parametros[ProviderName] = Params;
        }

        #endregion

        #region Programa

        /// <summary>
        /// pDataIN[0] is the user and pDataIN[1] the password. Returns 0 when both are given and 1,
        /// with the error text, when one is missing.
        /// </summary>
        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usuario = pDataIN.Length > 0 ? pDataIN[0] as string : null;
            string clave = pDataIN.Length > 1 ? pDataIN[1] as string : null;
            pDataOUT = new object[0];
            pStError = string.IsNullOrEmpty(usuario) ? "Falta el usuario" : string.IsNullOrEmpty(clave) ? "Falta la clave" : "";
            if (pStError != "")
            {
                return 1;
            }
            Usuario = usuario;
            pDataOUT = new object[] { usuario, Sesion };
            return 0;
        }
        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }
        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }
        /// <summary>
        /// The program's exit is recorded in the server's log line of this call.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
        }
        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(programa => (object)(Empresa + "/" + programa + "/" + pStParams)).ToArray();
        }
        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }
        public void AsignaEmpresa(object[] pDataIN)
        {
            Empresa = Convert.ToString(pDataIN[0]);
        }
        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        #endregion
    }
}
