/*
 * Extends SetupClassResponse with a document kind's sigla, genero and modalidade enums, interest
 * and fine settings, copy and authentication counts, and several type enums.
 */
using APICalsarex.Dominio.Enumerados;

namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class FinanceiroEspecieDocumentoResponse: SetupClassResponse
    {
        public string sigla { get; set; }
        public GeneroEspecieDocumentoEnum genero { get; set; }
        public ModalidadeEspecieDocumentoEnum modalidade { get; set; }
        public int diasParaIncidenciaDeJuros { get; set; }
        public int moraDiariaPorAtraso { get; set; }
        public int diasParaIncidenciaDeMulta { get; set; }
        public int valorMultaPorAtraso { get; set; }
        public int emiteDocumentoVinculado { get; set; }
        public int quantidadeDeVias { get; set; }
        public int quantidadeDeAutenticacoes { get; set; }
        public bool controlaLimiteDeCredito { get; set; }
        public TipoEspecieDocumentoEnum tipo { get; set; }
        /// <summary>
        /// Typed as EspecieDocumentoEnum while the sibling tipoValorMulta uses
        /// TipoEspecieDocumentoEnum, so the two cannot be assigned to each other without a cast.
        /// </summary>
        public EspecieDocumentoEnum tipoValorMoraDiaria { get; set; }
        public TipoEspecieDocumentoEnum tipoValorMulta { get; set; }
        public TipoNfeEspecieDocumentoEnum especieDocumentoNFe { get; set; }
    }
}
