/*
 * One cell of a clan-war field, with its grid row and column, minStepsToEntr, cell type and owning
 * field id.
 */
using System;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model.ClanWars;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model 
{
    [Serializable]
    public class ClanWarFieldCellRef : EntityRef, ICell
    {
	    public int row { get; set; }
	    public int col { get; set; }
        public int minStepsToEntr { get; set; }


	    public CellType type;
        public string fieldId;


        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);
            // On caching, the cell adds itself to its field's cells, so the field named by fieldId
            // must already be resolvable; caching twice adds the cell twice.
            var owningField = iReference.Get<ClanWarFieldRef>((InternedString)fieldId);
            owningField.cells.Add(this);
        }
    }
}
