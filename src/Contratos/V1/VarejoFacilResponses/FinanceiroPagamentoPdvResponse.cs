/*
 * Extends SetupClassResponse with a categoriaId and a lojas collection, each
 * PagamentoPdvLojaResponse pairing a lojaId with an int valorMaximo.
 */
using System.Collections.Generic;

namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class FinanceiroPagamentoPdvResponse: SetupClassResponse
    {
        public int categoriaId { get; set; }
        public ICollection<PagamentoPdvLojaResponse> lojas { get; set; }
    }

    public class PagamentoPdvLojaResponse
    {
        public int lojaId { get; set; }
        public int valorMaximo { get; set; }
    }
}
