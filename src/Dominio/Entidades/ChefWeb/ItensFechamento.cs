/*
 * One payment-form line of a closing, held in FechamentoChefWeb.Itens, with bordero, system and
 * received values and a note. It has its own NrFechamentoBordero field, with the same name as the
 * parent's.
 */
namespace APICalsarex.Dominio.Entidades.ChefWeb
{
    public class ItensFechamento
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
