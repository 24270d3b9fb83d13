/*
 * Payment contract: Adicionar plus an int query per Assinante.
 */
using APICalsarex.Dominio.Entidades.VarejoFacil;

namespace APICalsarex.Dominio.Contratos
{
    public interface IPagamentoRepositorio : IRepositorioPadrao<Pagamento>
    {
        int PegarUltimoValor(Assinante assinante);
    }
}
