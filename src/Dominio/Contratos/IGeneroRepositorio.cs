/*
 * Genero contract: Adicionar plus an int query per Assinante.
 */
using APICalsarex.Dominio.Entidades.VarejoFacil;

namespace APICalsarex.Dominio.Contratos
{
    public interface IGeneroRepositorio : IRepositorioPadrao<Genero>
    {
        int PegarUltimoValor(Assinante assinante);
    }
}
