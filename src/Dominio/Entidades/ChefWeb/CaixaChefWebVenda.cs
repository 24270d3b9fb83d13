/*
 * Cash-register part of a ChefWeb sale, held in VendaChefWeb.Caixa: date, register and closing
 * numbers, and the operator.
 */
using System;

namespace APICalsarex.Dominio.Entidades.ChefWeb
{
    public class CaixaChefWebVenda
    {
        public DateTime Data { get; set; }
        public int Numero { get; set; }
        public int NumeroFechamento { get; set; }
        public OperadorChefWeb Operador { get; set; }
    }
}
