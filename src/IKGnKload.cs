/*
 * Declares the COM-visible contract, under a fixed GUID, for login, a generic call, the server
 * date, program paths, SQL and related operations. KGnKload implements it and forwards each
 * operation to a WCF channel whose contract has matching operations.
 */
using System;
using System.Runtime.InteropServices;

namespace KGnKloadBD
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("9A6F4BB2-2B13-42EC-9C3E-B5EC65B680F8")]
    public interface IKGnKload
    {
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams
            , string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
