/*
 * Holds an int id, an idExterno, short and full descriptions, a substituto flag and a
 * tributacaoRms string; it derives from no SetupClassResponse base.
 */
namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class FiscalSituacaoResponse
    {
        public int id { get; set; }
        public string idExterno { get; set; }
        public string descricao { get; set; }
        public string descricaoCompleta { get; set; }
        public bool substituto { get; set; }
        public string tributacaoRms { get; set; }
    }
}
