/*
 * Pairs an int id, 0 until set, with a string idExterno.
 */
namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class ItemResponse
    {
        public int id { get; set; }
        public string idExterno { get; set; }
    }
}
