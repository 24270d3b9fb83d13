/*
 * Store contract adding an int query per Assinante and a CNPJ string lookup by store id and
 * Assinante.
 */
using APICalsarex.Dominio.Entidades.VarejoFacil;

namespace APICalsarex.Dominio.Contratos
{
    public interface ILojaRepositorio : IRepositorioPadrao<Loja>
    {
        int PegarUltimoValor(Assinante assinante);
        string PegarCNPJ(int lojaId, Assinante assinante);
    }
}
