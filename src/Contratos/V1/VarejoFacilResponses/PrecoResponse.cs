/*
 * Wraps start, count and total around an items collection of itemPreco, which stays null until
 * assigned.
 */
using System.Collections.Generic;

namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class PrecoResponse
    {
        public int start { get; set; }

        public int count { get; set; }

        public int total { get; set; }

        public ICollection<itemPreco> items { get; set; }
    }
}
