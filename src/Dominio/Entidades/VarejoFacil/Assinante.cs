/*
 * Subscriber record with string id, name, CNPJ, logos, theme and idVarejoFacil. Several
 * VarejoFacil entities point to it, and IAssinanteRepositorio looks it up by CNPJ.
 */
namespace APICalsarex.Dominio.Entidades.VarejoFacil
{
    public class Assinante
    {
        public string id { get; set; }
        public string nome { get; set; }
        public string cnpj { get; set; }
        public string logo { get; set; }
        public string logoEstendido { get; set; }
        public string tema { get; set; }
        public string idVarejoFacil { get; set; }
    }
}
