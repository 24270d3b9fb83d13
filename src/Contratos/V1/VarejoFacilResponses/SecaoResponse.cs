/*
 * Wraps start, count and total around ItemSecao entries, each holding an integer id, a string
 * itemSecaoId and idExterno, and a descricao.
 */
using System.Collections.Generic;

namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class SecaoResponse
    {
        public int start { get; set; }

        public int count { get; set; }

        public int total { get; set; }

        public ICollection<ItemSecao> items { get; set; }
    }

    public class ItemSecao
    {
        public int id { get; set; }

        public string itemSecaoId { get; set; }

        public string idExterno { get; set; }

        public string descricao { get; set; }
    }
}
