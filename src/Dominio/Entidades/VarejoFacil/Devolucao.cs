/*
 * Return record holding only three string ids, a description and the owning subscriber.
 */
namespace APICalsarex.Dominio.Entidades.VarejoFacil
{
    public class Devolucao
    {
        public string id { get; set; }
        public string idExterno { get; set; }
        public string descricao { get; set; }
        public string idVarejoFacil { get; set; }
        public Assinante assinante { get; set; }
    }
}
