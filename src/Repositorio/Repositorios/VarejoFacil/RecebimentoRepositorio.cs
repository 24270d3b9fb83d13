/*
 * Receipts use RepositorioBase alone; Adicionar inserts a receipt with its finalizacoes and
 * itensRecebimento, while ObterTodos returns receipts without loading those lists.
 */
using APICalsarex.Dominio.Contratos;
using APICalsarex.Dominio.Entidades.VarejoFacil;
using APICalsarex.Repositorio.RepositorioPadrao;

namespace APICalsarex.Repositorio.Repositorios.VarejoFacil
{
    public class RecebimentoRepositorio : RepositorioBase<Recebimento>, IRecebimentoRepositorio
    {
        public RecebimentoRepositorio(APICalsarexContexto contexto) : base(contexto)
        {
        }
    }
}
