namespace Zenmetor.ContractKiller3.ClanWars.Visual
{
	/// <summary>
	/// The layer a hex cell shows for the rank of the member who holds it; the cell's number is
	/// written on the layer's own label.
	/// </summary>
	public class RankLayerView : UIElement
	{
		public LabelLocalization cellName;
	}
}
