/*
 * Holds one tax table that references regimeEstadualId, situacaoFiscalId and figuraFiscalId, with
 * a uf, vigencia dates as strings, a TipoDeOperacaoEnum and a decreto, plus an items list of the
 * nested Itens rows.
 */
using APICalsarex.Dominio.Enumerados;
using System.Collections.Generic;

namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class FiscalTabelaTributariaResponse
    {
        /// <summary>
        /// Each row carries its own uf and ClassificacaoDePessoaEnum with NF and ICMS figures,
        /// fecop rates, csosn codes, cfop ids and desoneracao data; every numeric figure is an int.
        /// </summary>
        public class Itens
        {
            public string uf { get; set; }
            public ClassificacaoDePessoaEnum classificacaoDePessoa { get; set; }
            public int tributadoNF { get; set; }
            public int isentoNF { get; set; }
            public int outrosNF { get; set; }
            public int aliquota { get; set; }
            public int agregado { get; set; }
            public int tributadoICMS { get; set; }
            public int cargaLiquida { get; set; }
            public int aliquotaInterna { get; set; }
            public int fecop { get; set; }
            public int fecopST { get; set; }
            public bool somaIPINaBaseDeCalculo { get; set; }
            public bool stDestacado { get; set; }
            public int cstId { get; set; }
            /// <summary>
            /// There are three separate FiscalCsosnEnum members; an unset one holds the enum's zero
            /// value, not a missing marker.
            /// </summary>
            public FiscalCsosnEnum csosn { get; set; }
            public FiscalCsosnEnum csosnDocumentoFiscal { get; set; }
            public FiscalCsosnEnum csosnCupomFiscal { get; set; }
            public string tributacao { get; set; }
            public int cfopId { get; set; }
            public int cfopCuponsFiscaisId { get; set; }
            public bool icmsDesonerado { get; set; }
            public string codigoBeneficioFiscal { get; set; }
            public MotivoDesoneracaoICMSEnum motivoDesoneracaoICMS { get; set; }
            public int icmsOrigem { get; set; }
        }
        public int regimeEstadualId { get; set; }
        public int situacaoFiscalId { get; set; }
        public int figuraFiscalId { get; set; }
        public string uf { get; set; }
        /// <summary>
        /// Kept as text, so range checks against these dates need parsing first.
        /// </summary>
        public string inicioDaVigencia { get; set; }
        public string finalDaVigencia { get; set; }
        public TipoDeOperacaoEnum tipoDeOperacao { get; set; }
        public string decreto { get; set; }
        public ICollection<Itens> items { get; set; }
    }

    
}
