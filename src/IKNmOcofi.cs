/*
 * Declares the COM-visible contract, under a fixed interface GUID, that COM clients use to set the
 * service endpoint, log in and run the program's remote operations. KNmOcofi implements it by
 * forwarding each member to a WCF channel.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmOcofiBD
{
    [Guid("329D1034-B5BE-4C03-910F-7A40DB16E5DC")]
    [ComVisible(true)]
    public interface IKNmOcofi
    {
        void Set_Appserver(string host, string port);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(String pStCodProg);

        void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError);

    }
}
