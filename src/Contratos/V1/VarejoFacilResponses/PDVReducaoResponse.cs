/*
 * Empty class with no members, so it holds no data.
 */
namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class PDVReducaoResponse
    {
        
    }
}
