/*
 * Sale contract: a DateTime query by store name and a bool check on a Sefaz key and protocol.
 */
using System;
using APICalsarex.Dominio.Entidades.ChefWeb;

namespace APICalsarex.Dominio.Contratos
{
    public interface IVendaChefWebRepositorio : IRepositorioPadrao<VendaChefWeb>
    {
        DateTime BuscarUltimaData(string nomeLoja);
        bool ValidarId(string chaveSefaz, string protocolo);
    }
}
