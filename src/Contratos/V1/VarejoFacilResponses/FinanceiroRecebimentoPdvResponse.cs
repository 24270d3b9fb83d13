/*
 * Extends SetupClassResponse with a categoriaId and a lojas collection of
 * RecebimentoPdvLojaResponse entries.
 */
using APICalsarex.Dominio.Enumerados;
using System.Collections.Generic;

namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class FinanceiroRecebimentoPdvResponse: SetupClassResponse
    {
        public int categoriaId { get; set; }
        public ICollection<RecebimentoPdvLojaResponse> lojas { get; set; }
    }

    /// <summary>
    /// Each entry sets, for one lojaId, a tipoRecebimento, authentication and print counts, an
    /// imprimeDoc flag and an int valorRecebimento.
    /// </summary>
    public class RecebimentoPdvLojaResponse
    {
        public int lojaId { get; set; }
        public TipoRecebimentoEnum tipoRecebimento { get; set; }
        public int qtdAutenticacoes { get; set; }
        public bool imprimeDoc { get; set; }
        public int qtdImpressoes { get; set; }
        public int valorRecebimento { get; set; }
    }
}
