/*
 * Adds nothing to RepositorioBase: Adicionar saves at once, PegarUltimoValor counts the
 * subscriber's rows as the paging offset, ObterTodos loads them with their assinante.
 */
using APICalsarex.Dominio.Contratos;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Repositorio.RepositorioPadrao;

namespace APICalsarex.Repositorio.Repositorios.VarejoFacil
{
    public class CategoriaFinanceiraRepositorio : RepositorioBase<CategoriaFinanceira>, ICategoriaFinanceiraRepositorio
    {
        public CategoriaFinanceiraRepositorio(APICalsarexContexto contexto) : base(contexto)
        {
        }
    }
}
