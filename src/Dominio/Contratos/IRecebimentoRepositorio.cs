/*
 * Receipt contract: Adicionar plus an int query, PegarUltimoValor, per Assinante.
 */
using APICalsarex.Dominio.Entidades.VarejoFacil;

namespace APICalsarex.Dominio.Contratos
{
    public interface IRecebimentoRepositorio : IRepositorioPadrao<Recebimento>
    {
        int PegarUltimoValor(Assinante assinante);
    }
}
