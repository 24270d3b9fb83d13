/*
 * Cost figures for one product in one store, tied to a subscriber: replacement, average and fiscal
 * cost, with three string ids.
 */
namespace APICalsarex.Dominio.Entidades.VarejoFacil
{
    public class Custo
    {
        public string id { get; set; }
        public string idExterno { get; set; }
        public int lojaId { get; set; }
        /// <summary>
        /// A long, wider than the int product ids in Componente and ItemVenda.
        /// </summary>
        public long produtoId { get; set; }
        public double custoReposicao { get; set; }
        public double custoMedio { get; set; }
        public double custoFiscal { get; set; }
        public string idVarejoFacil { get; set; }
        public Assinante assinante { get; set; }
    }
}
