/*
 * Declares an empty class; its instances carry no data of their own.
 */
namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class FinanceiroContaReceberRenegociacaoResponse
    {
   }
}
