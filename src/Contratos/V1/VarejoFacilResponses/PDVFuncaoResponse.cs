/*
 * Adds a string acesso and a habilitaF1 flag to SetupClassResponse's inherited members.
 */
namespace APICalsarex.Contratos.V1.VarejoFacilResponses {
    public class PDVFuncaoResponse : SetupClassResponse {
        public string acesso { get; set; }

        public bool habilitaF1 { get; set; }
    }
}
