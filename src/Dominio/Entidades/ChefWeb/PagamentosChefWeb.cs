/*
 * One payment of a ChefWeb sale, held in VendaChefWeb.Pagamentos. It has a payment-form type from
 * TipoFormaPagamentoChefEnum, a description, and the received and effective amounts as doubles.
 */
using APICalsarex.Dominio.Enumerados;

namespace APICalsarex.Dominio.Entidades.ChefWeb
{
    public class PagamentosChefWeb
    {
        public TipoFormaPagamentoChefEnum tipoFormaPagamento { get; set; }
        public string Descricao { get; set; }
        public double ValorRecebido { get; set; }
        public double ValorEfetivo { get; set; }
    }
}
