/*
 * Extends SetupClassResponse with a classificacao string and loja and fornecedor flags, both false
 * until set.
 */
namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class FiscalRegimeEstadualTributarioResponse: SetupClassResponse
    {
        public string classificacao { get; set; }
        public bool loja { get; set; }
        public bool fornecedor { get; set; }
    }
}
