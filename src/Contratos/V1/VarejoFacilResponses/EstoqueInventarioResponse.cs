/*
 * Holds one record's id, descricao, localId and lojaId, plus a DateTime data that reads
 * DateTime.MinValue until it is set.
 */
using System;

namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class EstoqueInventarioResponse
    {
        public int id { get; set; }
        public string descricao { get; set; }
        public int localId { get; set; }
        public int lojaId { get; set; }
        public DateTime data { get; set; }
    }    
}
