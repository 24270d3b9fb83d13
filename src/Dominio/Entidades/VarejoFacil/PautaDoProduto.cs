/*
 * A product's pauta value per state (uf), typed by TipoDePautaEnum and held in
 * Produto.PautaDoProduto.
 */
using APICalsarex.Dominio.Enumerados;

namespace APICalsarex.Dominio.Entidades.VarejoFacil
{
    public class PautaDoProduto
    {
        public string id { get; set; }
        public string uf { get; set; }
        public TipoDePautaEnum tipoDePauta { get; set; }
        public double valorDePauta { get; set; }
    }
}
