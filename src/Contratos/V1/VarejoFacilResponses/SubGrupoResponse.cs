/*
 * Wraps start, count and total around an items collection of ItemSubGrupo, which stays null until
 * assigned.
 */
using System.Collections.Generic;

namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class SubGrupoResponse
    {
        public int start { get; set; }

        public int count { get; set; }

        public int total { get; set; }

        public ICollection<ItemSubGrupo> items { get; set; }
    }
}
