/*
 * Adds no members; all its data comes from SetupClassResponse.
 */
namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class FinanceiroMotivoDevolucaoResponse: SetupClassResponse
    {
    }
}
