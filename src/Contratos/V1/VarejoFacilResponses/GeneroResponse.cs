/*
 * Wraps a page of itemGenero records with start, count and total counters; each item has string
 * id, idExterno, descricao and descricaoCompleta.
 */
using System.Collections.Generic;

namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class GeneroResponse
    {
        public int start { get; set; }
        public int count { get; set; }
        public int total { get; set; }
        public ICollection<itemGenero> items { get; set; }
    }

    public class itemGenero
    {
        public string id { get; set; }
        public string idExterno { get; set; }
        public string descricao { get; set; }
        public string descricaoCompleta { get; set; }
    }
}
