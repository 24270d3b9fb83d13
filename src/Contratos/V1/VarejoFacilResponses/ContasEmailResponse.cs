/*
 * Extends SetupClassResponse with mail-server settings: host, porta, usuario and senha, flags for
 * autenticacao, ssl and tls, and padrao.
 */
namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class ContasEmailResponse: SetupClassResponse
    {
        public bool autenticacao { get; set; }
        public bool ssl { get; set; }
        public bool tls { get; set; }
        public string host { get; set; }
        /// <summary>
        /// Zero until set; no port range is checked.
        /// </summary>
        public int porta { get; set; }
        public string usuario { get; set; }
        public string senha { get; set; }
        public bool padrao { get; set; }
    }
}
