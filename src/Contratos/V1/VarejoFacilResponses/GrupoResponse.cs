/*
 * Wraps a page of ItemGrupo records with start, count and total counters; each item also carries a
 * descricao and a secaoId int.
 */
using System.Collections.Generic;

namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class GrupoResponse
    {
        public int start { get; set; }
        public int count { get; set; }
        public int total { get; set; }
        public ICollection<ItemGrupo> items { get; set; }
    }

    /// <summary>
    /// Has four identifier members, an int id and three strings, and nothing here keeps them in
    /// step.
    /// </summary>
    public class ItemGrupo
    {
        public int id { get; set; }
        public string GrupoId { get; set; }
        public string idVarejoFacil { get; set; }
        public string idExterno { get; set; }
        public string descricao { get; set; }
        public int secaoId { get; set; }
    }
}
