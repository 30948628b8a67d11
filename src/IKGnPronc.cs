/*
 * Declares the COM-visible methods KGnPronc offers besides IAppServer. Array arguments are typed
 * object so COM callers can pass variants, and KGnPronc casts them to object[] before calling the
 * service.
 */
using System;
using System.Runtime.InteropServices;

namespace KGnProncBD
{
    /// <summary>
    /// COM clients bind to this interface by its GUID, so changing it breaks existing
    /// registrations.
    /// </summary>
    [Guid("FB6BDECA-48B2-4136-ADE0-6AAFA39DB57B")]
    [ComVisible(true)]
    public interface IKGnPronc
    {

        void Set_Appserver(String pStServidor, String pStPuerto);
        int ProgramLogin(object p_data_in, out object p_data_out, out String p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError);

    }
}
