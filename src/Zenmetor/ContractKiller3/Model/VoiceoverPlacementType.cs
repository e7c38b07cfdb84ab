/*
 * Game moments that can take a voiceover, numbered 0 to 12; FloorStart is the default.
 */
namespace Zenmetor.ContractKiller3.Model
{
public enum VoiceoverPlacementType
{
	FloorStart,
	FloorEnd,
	CommonKill,
	HeadshotKill,
	KnifeKill,
	GrenadeKill,
	MultiKill,
	Checkpoint,
	NewHighScore,
	Death,
	TimeUp,
	CheckpointNewRecord,
	CheckpointNoNewRecord
}
}
