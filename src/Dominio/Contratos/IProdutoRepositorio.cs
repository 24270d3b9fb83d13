/*
 * Product contract: Adicionar plus an int query per Assinante.
 */
using APICalsarex.Dominio.Entidades.VarejoFacil;

namespace APICalsarex.Dominio.Contratos
{
    public interface IProdutoRepositorio : IRepositorioPadrao<Produto>
    {
        int PegarUltimoValor(Assinante assinante);
    }
}
