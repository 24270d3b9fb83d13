/*
 * Closing-record contract adding a DateTime query with no inputs, and a bool check on a CNPJ,
 * three dates and the bordero total.
 */
using System;
using APICalsarex.Dominio.Entidades.ChefWeb;

namespace APICalsarex.Dominio.Contratos
{
    public interface IFechamentoChefWebRepositorio : IRepositorioPadrao<FechamentoChefWeb>
    {
        DateTime BuscarUltimaData();
        bool ValidarId(string cnpj, DateTime dataCriacao, DateTime dataAbertura, DateTime dataFechamento, double valorTotalBordero);
    }
}
