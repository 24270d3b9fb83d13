/*
 * Plain data holder for one subgroup record: an integer id, string identifiers, a description, and
 * integer section and group ids.
 */
namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class ItemSubGrupo
    {
        public int id { get; set; }

        public string SubGrupoId { get; set; }

        public string idVarejoFacil { get; set; }

        public string idExterno { get; set; }

        public string descricao { get; set; }

        public int secaoId { get; set; }

        public int grupoId { get; set; }
    }
}
