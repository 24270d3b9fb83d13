/*
 * Holds an id, nome, cnpj, two logo strings and tema, all plain strings with no validation; unset
 * members stay null.
 */
namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class AssinanteResponse
    {
        public string id { get; set; }
        public string nome { get; set; }
        public string cnpj { get; set; }
        public string logo { get; set; }
        public string logoEstendido { get; set; }
        public string tema { get; set; }
    }
}
