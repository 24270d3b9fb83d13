/*
 * Declares no members and, unlike the contracts beside it, does not extend IRepositorioPadrao.
 */
namespace APICalsarex.Dominio.Contratos
{
    public interface ISetorRepositorio
    {
    }
}
