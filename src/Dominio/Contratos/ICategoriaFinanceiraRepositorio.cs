/*
 * Financial-category contract adding one int query, PegarUltimoValor, scoped to an Assinante.
 */
using APICalsarex.Dominio.Entidades.VarejoFacil;

namespace APICalsarex.Dominio.Contratos
{
    public interface ICategoriaFinanceiraRepositorio : IRepositorioPadrao<CategoriaFinanceira>
    {
        int PegarUltimoValor(Assinante assinante);
    }
}
