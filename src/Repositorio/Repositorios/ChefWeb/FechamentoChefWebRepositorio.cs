using System;
using System.Linq;
using APICalsarex.Dominio.Contratos;
using APICalsarex.Dominio.Entidades.ChefWeb;
using APICalsarex.Repositorio.RepositorioPadrao;

namespace APICalsarex.Repositorio.Repositorios.ChefWeb
{
    public class FechamentoChefWebRepositorio : RepositorioBase<FechamentoChefWeb>, IFechamentoChefWebRepositorio
    {
        public FechamentoChefWebRepositorio(APICalsarexContexto contexto) : base(contexto)
        {
        }

        /// <summary>
        /// The day of the newest stored closing; today when there is none.
        /// </summary>
        public DateTime BuscarUltimaData()
        {
            var ultima = _contexto.Set<FechamentoChefWeb>()
                .OrderByDescending(x => x.DataCaixa).Select(x => (DateTime?)x.DataCaixa).FirstOrDefault();
            return (ultima ?? DateTime.Now).Date;
        }

        /// <summary>
        /// True when no stored closing has all five values.
        /// </summary>
        public bool ValidarId(string cnpj, DateTime dataCriacao, DateTime dataAbertura, DateTime dataFechamento, double valorTotalBordero)
        {
            return !_contexto.Set<FechamentoChefWeb>().Any(x => x.CNPJ == cnpj && x.DataCriacao == dataCriacao
                && x.DataAbertura == dataAbertura && x.DataFechamento == dataFechamento && x.ValorTotalBordero == valorTotalBordero);
        }
    }
}
