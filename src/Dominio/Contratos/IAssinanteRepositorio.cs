/*
 * Subscriber contract adding a bool check on a remote id and an Assinante, and a lookup by CNPJ
 * string.
 */
using APICalsarex.Dominio.Entidades.VarejoFacil;

namespace APICalsarex.Dominio.Contratos
{
    public interface IAssinanteRepositorio : IRepositorioPadrao<Assinante>
    {
        bool ValidarId(string idVarejoFacil, Assinante assinante);
        Assinante ObterPorCNPJ(string cnpj);
    }
}
