/*
 * Wrapper holding one int return id, so that Pagamento can list them in devolucoesDeCupomIds.
 */
namespace APICalsarex.Dominio.Entidades.VarejoFacil
{
    public class DevolucaoPagamento
    {
        public int IdDevolucao { get; set; }
    }
}
