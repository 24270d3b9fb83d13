/*
 * Wraps a page of itemDevolucao records, each only an id, an idExterno and a descricao, with
 * start, count and total counters.
 */
using System.Collections.Generic;

namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class DevolucaoResponse
    {
        public int start { get; set; }
        public int count { get; set; }
        public int total { get; set; }
        public ICollection<itemDevolucao> items { get; set; }
    }

    public class itemDevolucao
    {
        public string id { get; set; }
        public string idExterno { get; set; }
        public string descricao { get; set; }   
    }
}
