/*
 * Wraps start, count and total around itemSetor entries. Each entry carries integer and string
 * ids, a descricao, and a SituacaoEnum situacao that reads as zero when unset.
 */
using System.Collections.Generic;
using APICalsarex.Dominio.Enumerados;

namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class SetorResponse
    {
        public int start { get; set; }

        public int count { get; set; }

        public int total { get; set; }

        public ICollection<itemSetor> items { get; set; }
    }

    public class itemSetor
    {
        public int id { get; set; }

        public string SetorId { get; set; }

        public string idVarejoFacil { get; set; }

        public string descricao { get; set; }

        public SituacaoEnum situacao { get; set; }
    }
}
