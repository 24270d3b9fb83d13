/*
 * Extends SetupClassResponse with a cstICMSId int and a FiscalCsosnEnum csosn value.
 */
using APICalsarex.Dominio.Enumerados;

namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class FiscalCfopsResponse: SetupClassResponse
    {
        public int cstICMSId { get; set; }
        public FiscalCsosnEnum csosn { get; set; }
    }
}
