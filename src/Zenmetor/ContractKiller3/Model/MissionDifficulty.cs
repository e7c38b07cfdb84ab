/*
 * Three mission difficulty levels numbered 0 to 2, so Easy is the default value.
 */
namespace Zenmetor.ContractKiller3.Model
{
public enum MissionDifficulty
{
	Easy,
	Medium,
	Hard
}
}
