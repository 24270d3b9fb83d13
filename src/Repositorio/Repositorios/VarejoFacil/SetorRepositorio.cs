using APICalsarex.Dominio.Contratos;

namespace APICalsarex.Repositorio.Repositorios.VarejoFacil
{
    /// <summary>
    /// The controller takes it but never calls it.
    /// </summary>
    public class SetorRepositorio : ISetorRepositorio
    {
    }
}
