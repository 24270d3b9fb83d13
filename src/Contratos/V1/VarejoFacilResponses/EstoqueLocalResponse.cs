/*
 * Extends SetupClassResponse with a bloqueio flag and a tipoDeEstoque enum value.
 */
using APICalsarex.Dominio.Enumerados;

namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class EstoqueLocalResponse: SetupClassResponse
    {
        public bool bloqueio { get; set; }
        public TipoDeEstoqueEnum tipoDeEstoque { get; set; }
    }
}
