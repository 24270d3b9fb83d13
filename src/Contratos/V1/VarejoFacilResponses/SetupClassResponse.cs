/*
 * Derives from ItemResponse and nests further ItemResponse instances in itens, so these objects
 * can form a tree.
 */
using System.Collections.Generic;

namespace APICalsarex.Contratos.V1.VarejoFacilResponses
{
    public class SetupClassResponse: ItemResponse
    {

        public int start {get; set;}

        public int count {get; set;}

        public int total {get; set;}

        public virtual ICollection<ItemResponse> itens {get; set;}

    }
}
