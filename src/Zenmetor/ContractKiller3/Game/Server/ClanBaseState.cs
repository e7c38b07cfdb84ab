/*
 * Declares a clan-wars cell matrix type that only forwards its constructors to MatrixModel. Also
 * declares a serializable clan base record holding a string-to-string defenders setup, a clan war
 * field id and a locking player id, all starting empty.
 */
namespace Zenmetor.ContractKiller3.Game.Server
{
  public class CellDataMatrixModel : MatrixModel< ClanWarsCellData >
  {
    public CellDataMatrixModel()
    {
    }

    public CellDataMatrixModel( int rows, int cols, System.Collections.Generic.List< ClanWarsCellData > cells ) : base( rows, cols, cells )
    {
    }
  }

  [System.Serializable]
  public class ClanBaseState
  {
    public System.Collections.Generic.Dictionary< string, string > defendersSetup = new System.Collections.Generic.Dictionary< string, string >();
    public string clanWarFieldId = string.Empty;
    public string lockerPlayerId = string.Empty;
  }
}
