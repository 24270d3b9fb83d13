/*
 * Products use RepositorioBase alone; Adicionar saves a product's Componentes with it, but
 * ObterTodos loads only the assinante, not Componentes.
 */
using APICalsarex.Dominio.Contratos;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Repositorio.RepositorioPadrao;

namespace APICalsarex.Repositorio.Repositorios.VarejoFacil
{
    public class ProdutoRepositorio : RepositorioBase<Produto>, IProdutoRepositorio
    {
        public ProdutoRepositorio(APICalsarexContexto contexto) : base(contexto)
        {
        }
    }
}
