/*
 * Product group with an int id plus a string GrupoId, remote and external ids, a description, its
 * section id and its subscriber. IGrupoRepositorio's check takes the same three keys: remote id,
 * subscriber and section id.
 */
namespace APICalsarex.Dominio.Entidades.VarejoFacil
{
    public class Grupo
    {
        public int id { get; set; }
        /// <summary>
        /// String identifier kept beside the int id, so the record carries both kinds of key.
        /// </summary>
        public string GrupoId { get; set; }
        public string idVarejoFacil { get; set; }
        public string idExterno { get; set; }
        public string descricao { get; set; }
        public int secaoId { get; set; }
        public Assinante assinante { get; set; }
    }
}
