/*
 * Sale contract: Adicionar plus an int query per Assinante.
 */
using APICalsarex.Dominio.Entidades.VarejoFacil;

namespace APICalsarex.Dominio.Contratos
{
    public interface IVendaRepositorio : IRepositorioPadrao<Venda>
    {
        int PegarUltimoValor(Assinante assinante);
    }
}
