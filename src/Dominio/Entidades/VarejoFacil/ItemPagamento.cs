/*
 * One item of a payment, held in Pagamento.itensPagamento: payment type id, value, auxiliary code
 * and a note.
 */
namespace APICalsarex.Dominio.Entidades.VarejoFacil
{
    public class ItemPagamento
    {
        public int tipoPagamentoId { get; set; }
        public double valor { get; set; }
        public int codigoAuxiliar { get; set; }
        public string observacao { get; set; }
    }
}
