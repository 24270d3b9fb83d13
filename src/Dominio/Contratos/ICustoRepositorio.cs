/*
 * Cost contract: Adicionar plus an int query scoped to an Assinante.
 */
using APICalsarex.Dominio.Entidades.VarejoFacil;

namespace APICalsarex.Dominio.Contratos
{
    public interface ICustoRepositorio : IRepositorioPadrao<Custo>
    {
        int PegarUltimoValor(Assinante assinante);
    }
}
