/*
 * Group contract: a bool check on a remote id, an Assinante and a section id, and a parameterless
 * async IEnumerable query.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using APICalsarex.Dominio.Entidades.VarejoFacil;

namespace APICalsarex.Dominio.Contratos
{
    public interface IGrupoRepositorio : IRepositorioPadrao<Grupo>
    {
        bool ValidarId(string idVarejoFacil, Assinante assinante, int secaoId);
        Task<IEnumerable<Grupo>> ObterTodos();
    }
}
