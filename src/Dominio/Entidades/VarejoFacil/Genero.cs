/*
 * Genero record with three string ids, short and full descriptions, and the owning subscriber;
 * IGeneroRepositorio adds an int query per subscriber.
 */
namespace APICalsarex.Dominio.Entidades.VarejoFacil
{
    public class Genero
    {
        public string id { get; set; }
        public string idExterno { get; set; }
        public string descricao { get; set; }
        public string descricaoCompleta { get; set; }
        public string idVarejoFacil { get; set; }
        public Assinante assinante { get; set; }
    }
}
