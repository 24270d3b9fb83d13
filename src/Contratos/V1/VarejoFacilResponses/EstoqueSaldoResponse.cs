/*
 * Extends SetupClassResponse with lojaId, produtoId and localId ints and a decimal saldo.
 */
namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class EstoqueSaldoResponse: SetupClassResponse
    {
        public int lojaId { get; set; }
        public int produtoId { get; set; }
        public int localId { get; set; }
        public decimal saldo { get; set; }
    }
}
