/*
 * Logs in to the application server named by the four arguments through KGnPronc and prints the
 * result code, the returned data and the error text. Only when the login returns 0 does it pick
 * company "01", ask for the server's date, echo a SQL statement, then store two rows under the
 * "Empleados" provider and read them back, printing each reply.
 */
using System;
using KGnProncBD;

namespace Example
{
    /// <summary>
    /// Does the COM client's part: arguments HOST PORT USER PASSWORD.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            KGnPronc pronc = new KGnPronc();
            pronc.Set_Appserver(args[0], args[1]);
            int resultado = pronc.ProgramLogin(new object[] { args[2], args[3] }, out object datos, out string error);
            Console.WriteLine("ProgramLogin: " + resultado + " " + Texto(datos) + " " + error);
            if (resultado == 0)
            {
                pronc.AsignaEmpresa(new object[] { "01" });
                Console.WriteLine("BuscarFechaServidor: " + pronc.BuscarFechaServidor());
                pronc.EjecutarSQL(new object[] { "SELECT 1" }, out object sentencias, out error);
                Console.WriteLine("EjecutarSQL: " + Texto(sentencias) + " " + error);
                object owner = null;
                object aplicado = pronc.AS_ApplyUpdates("Empleados", new object[] { "Ana", "Luis" }, 0, out int errores, ref owner);
                // A null reply from the server is expected to reach the client as DBNull.Value, so
                // it prints as "Null".
                Console.WriteLine("AS_ApplyUpdates: " + (aplicado is DBNull ? "Null" : Texto(aplicado)) + " (" + errores + " errores)");
                object parametros = DBNull.Value;
                object registros = pronc.AS_GetRecords("Empleados", -1, out int cantidad, 0, null, ref parametros, ref owner);
                Console.WriteLine("AS_GetRecords: " + Texto(registros) + " (" + cantidad + ")");
            }
            pronc.Dispose();
        }

        private static string Texto(object valor)
        {
            // Nested arrays print in braces, so {"Ana",{1,2}} gives {Ana,{1,2}}, and a null prints
            // as an empty string.
            return valor is object[] arreglo ? "{" + string.Join(",", Array.ConvertAll(arreglo, Texto)) + "}" : Convert.ToString(valor);
        }
    }
}
