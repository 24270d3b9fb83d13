/*
 * Empty class with no members, so its instances carry no data.
 */
namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class PDVNivelAcessoResponse
    {
    }
}
