/*
 * Wraps start, count and total around VendaItem entries, and items stays null until assigned.
 */
using System.Collections.Generic;

namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class VendaResponse
    {
        public int start { get; set; }

        public int count { get; set; }

        public int total { get; set; }

        public ICollection<VendaItem> items { get; set; }
    }
}
