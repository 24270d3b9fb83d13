/*
 * Pagamento records use RepositorioBase alone; a null subscriber in PegarUltimoValor counts the
 * rows that have no assinante.
 */
using APICalsarex.Dominio.Contratos;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Repositorio.RepositorioPadrao;

namespace APICalsarex.Repositorio.Repositorios.VarejoFacil
{
    public class PagamentoRepositorio : RepositorioBase<Pagamento>, IPagamentoRepositorio
    {
        public PagamentoRepositorio(APICalsarexContexto contexto) : base(contexto)
        {
        }
    }
}
