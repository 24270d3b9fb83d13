/*
 * Cash-register closing record from ChefWeb. It holds the store and register, the opening, closing
 * and creation dates, the operators and the checking user, and totals by bordero, system and
 * received amount with their differences. Payment-form lines are kept in Itens.
 * IFechamentoChefWebRepositorio stores these records, and its bool check takes a CNPJ, three dates
 * and a bordero total, which match fields here.
 */
using System;
using System.Collections.Generic;

namespace APICalsarex.Dominio.Entidades.ChefWeb
{
    public class FechamentoChefWeb
    {
        public int IdLoja { get; set; }
        public string DescricaoLoja { get; set; }
        public int NrFechamentoBordero { get; set; }
        public int Caixa { get; set; }
        public int NumeroCaixaMapping { get; set; }
        public string CNPJ { get; set; }
        public DateTime DataAbertura { get; set; }
        public DateTime DataFechamento { get; set; }
        public DateTime DataCriacao { get; set; }
        public double PeriodoMovimento { get; set; }
        public double ValorTotalBordero { get; set; }
        public double ValorTotalSistema { get; set; }
        public double ValorTotalRecebido { get; set; }
        public double ValorTotalDinheiro { get; set; }
        public double ValorTotalCheque { get; set; }
        public double ValorDiferencaDinheiroBordero { get; set; }
        public double ValorDiferencaChequeBordero { get; set; }
        public double ValorDiferencaDinheiroRecebido { get; set; }
        public string ValorDiferencaChequeRecebido { get; set; }
        public int IdOperadorCaixa { get; set; }
        public string OperadorCaixa { get; set; }
        public int IdOperadorCaixaFechamento { get; set; }
        public string OperadorCaixaFechamento { get; set; }
        public int IdUsuarioConferencia { get; set; }
        public string UsuarioConferencia { get; set; }
        public string TipoUsuarioConferencia { get; set; }
        public DateTime DataCaixa { get; set; }
        public string Filial { get; set; }
        /// <summary>
        /// False on a new instance until some code sets it.
        /// </summary>
        public bool Sucesso { get; set; }
        /// <summary>
        /// Starts as an empty list, so lines can be added to a new record without a null check; a
        /// mapper or deserializer may replace the whole list.
        /// </summary>
        public ICollection<ItensFechamento> Itens { get; set; } = new List<ItensFechamento>();
    }
}
