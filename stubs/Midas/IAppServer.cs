// Stand-in for Midas.IAppServer, the data-provider interface of the client's data layer, which
// comes from its type library and no registry serves. Written from the members KNmOcofi implements.
namespace Midas
{
    public interface IAppServer
    {
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData);
        object AS_DataRequest(string ProviderName, object Data);
        object AS_GetProviderNames();
        object AS_GetParams(string ProviderName, ref object OwnerData);
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
    }
}
