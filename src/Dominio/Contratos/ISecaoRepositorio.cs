/*
 * Section contract: the per-Assinante int query, a bool check on a remote id and an Assinante, and
 * a parameterless async IEnumerable query.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using APICalsarex.Dominio.Entidades.VarejoFacil;

namespace APICalsarex.Dominio.Contratos
{
    public interface ISecaoRepositorio : IRepositorioPadrao<Secao>
    {
        int PegarUltimoValor(Assinante assinante);
        bool ValidarId(string idVarejoFacil, Assinante assinante);
        Task<IEnumerable<Secao>> ObterTodos();
    }
}
