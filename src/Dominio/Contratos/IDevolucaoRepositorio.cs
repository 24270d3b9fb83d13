/*
 * Return contract: Adicionar plus an int query per Assinante.
 */
using APICalsarex.Dominio.Entidades.VarejoFacil;

namespace APICalsarex.Dominio.Contratos
{
    public interface IDevolucaoRepositorio : IRepositorioPadrao<Devolucao>
    {
        int PegarUltimoValor(Assinante assinante);
    }
}
