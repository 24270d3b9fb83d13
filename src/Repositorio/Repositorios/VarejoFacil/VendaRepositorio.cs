/*
 * Sales use RepositorioBase alone; Adicionar stores a sale with its itensVenda in one SaveChanges,
 * and ObterTodos does not load them.
 */
using APICalsarex.Dominio.Contratos;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Repositorio.RepositorioPadrao;

namespace APICalsarex.Repositorio.Repositorios.VarejoFacil
{
    public class VendaRepositorio : RepositorioBase<Venda>, IVendaRepositorio
    {
        public VendaRepositorio(APICalsarexContexto contexto) : base(contexto)
        {
        }
    }
}
