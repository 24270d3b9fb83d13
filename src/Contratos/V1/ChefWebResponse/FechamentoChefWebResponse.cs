/*
 * Deserialized reply of IAPIChefWeb.Fechamento: a list of cash-register closings, each with its
 * totals and its per-payment-method lines in Itens. Every item carries its own Sucesso and Erros,
 * so one reply can hold both successful and failed entries.
 */
using System;
using System.Collections.Generic;

namespace APICalsarex.Contratos.V1.ChefWebResponse
{
    public class FechamentoChefWebResponse
    {
        /// <summary>
        /// Null, not empty, when the reply has no Fechamentos key, because the property has no
        /// initializer.
        /// </summary>
        public ICollection<FechamentoChefWebItem> Fechamentos { get; set; }
    }

    public class FechamentoChefWebItem
    {
        public int IdLoja { get; set; }
        public string DescricaoLoja { get; set; }
        public int IdFechamento { get; set; }
        public int NrFechamentoBordero { get; set; }
        public int Caixa { get; set; }
        public int NumeroCaixaMapping { get; set; }
        public string CNPJ { get; set; }
        /// <summary>
        /// DateTime fields are non-nullable, so a missing value deserializes to DateTime.MinValue
        /// rather than null.
        /// </summary>
        public DateTime DataAbertura { get; set; }
        public DateTime DataFechamento { get; set; }
        public DateTime DataCriacao { get; set; }
        public double PeriodoMovimento { get; set; }
        /// <summary>
        /// Amounts are double, so comparisons between the Bordero, Sistema and Recebido totals
        /// should allow for floating-point rounding.
        /// </summary>
        public double ValorTotalBordero { get; set; }
        public double ValorTotalSistema { get; set; }
        public double ValorTotalRecebido { get; set; }
        public double ValorTotalDinheiro { get; set; }
        public double ValorTotalCheque { get; set; }
        public double ValorDiferencaDinheiroBordero { get; set; }
        public double ValorDiferencaChequeBordero { get; set; }
        public double ValorDiferencaDinheiroRecebido { get; set; }
        /// <summary>
        /// Unlike the other difference amounts, this one is a string, so it must be parsed before
        /// arithmetic.
        /// </summary>
        public string ValorDiferencaChequeRecebido { get; set; }
        public int IdOperadorCaixa { get; set; }
        public string OperadorCaixa { get; set; }
        public int IdOperadorCaixaFechamento { get; set; }
        public string OperadorCaixaFechamento { get; set; }
        public int IdUsuarioConferencia { get; set; }
        public string UsuarioConferencia { get; set; }
        public string TipoUsuarioConferencia { get; set; }
        public DateTime DataCaixa { get; set; }
        public virtual ICollection<ItensFechamentoResponse> Itens { get; set; }
        public string Filial { get; set; }
        public bool Sucesso { get; set; }
        public ICollection<string> Erros { get; set; }
    }
    /// <summary>
    /// One payment-method line of a closing. It carries its own NrFechamentoBordero alongside the
    /// parent item's field of the same name.
    /// </summary>
    public class ItensFechamentoResponse
    {
        public int IdFormaPagamento { get; set; }
        public string DescricaoFormaPagamento { get; set; }
        public double ValorBordero { get; set; }
        public double ValorSistema { get; set; }
        public double ValorRecebido { get; set; }
        public string Observacao { get; set; }
        public int NrFechamentoBordero { get; set; }
        public string CodigoNaturezaFinanceira { get; set; }
    }
}
