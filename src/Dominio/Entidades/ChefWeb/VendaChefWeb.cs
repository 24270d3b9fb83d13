/*
 * One ChefWeb sale. It holds movement and receipt dates, coupon and invoice numbers with their
 * series, fiscal model and status enums, and the Sefaz key and protocol. Nested objects carry the
 * cash register, store and totals, and three lists carry commissions, payments and items.
 */
using System;
using System.Collections.Generic;
using APICalsarex.Dominio.Enumerados;

namespace APICalsarex.Dominio.Entidades.ChefWeb
{
    public class VendaChefWeb
    {
        /// <summary>
        /// Int key, 0 on a new instance.
        /// </summary>
        public int id { get; set; }
        public DateTime DataMovimento { get; set; }
        public DateTime DataRecebimento { get; set; }
        public int NumeroCupom { get; set; }
        public int NumeroNota { get; set; }
        public string SerieNota { get; set; }
        public string SubSerieNota { get; set; }
        public string SerieSAT { get; set; }
        public string SerieECF { get; set; }
        public ModeloFiscalChefEnum ModeloFiscal { get; set; }
        public int IDSetorVenda { get; set; }
        public StatusVendaChefEnum StatusVenda { get; set; }
        public int QuantidadePessoas { get; set; }
        /// <summary>
        /// Nullable, unlike StatusVenda, so a sale can carry no NFC-e status at all.
        /// </summary>
        public StatusNotaNFCeChefEnum? statusNotaNFCe { get; set; }
        /// <summary>
        /// IVendaChefWebRepositorio's bool check takes a Sefaz key and a protocol, the same pair as
        /// this field and the next.
        /// </summary>
        public string ChaveSefaz { get; set; }
        public string ProtocoloAutorizacaoSefaz { get; set; }
        /// <summary>
        /// False on a new instance until some code sets it.
        /// </summary>
        public bool Sucesso { get; set; }
        public CaixaChefWebVenda Caixa { get; set; }
        public LojaChefWeb Loja { get; set; }
        public TotalizadorVendaChefWeb TotalizadorVenda { get; set; }
        /// <summary>
        /// These three lists start empty, so children can be added to a new sale without a null
        /// check.
        /// </summary>
        public ICollection<ComissoesChefWebVenda> Comissoes { get; set; } = new List<ComissoesChefWebVenda>();
        public ICollection<PagamentosChefWeb> Pagamentos { get; set; } = new List<PagamentosChefWeb>();
        public ICollection<ItensChefWeb> Itens { get; set; } = new List<ItensChefWeb>();
    }
}
