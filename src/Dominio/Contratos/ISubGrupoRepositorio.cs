/*
 * Subgroup contract adding one bool check on a remote id, an Assinante and a section id.
 */
using APICalsarex.Dominio.Entidades.VarejoFacil;

namespace APICalsarex.Dominio.Contratos
{
    public interface ISubGrupoRepositorio : IRepositorioPadrao<SubGrupo>
    {
        bool ValidarId(string idVarejoFacil, Assinante assinante, int secaoId);
    }
}
