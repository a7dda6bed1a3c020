public enum DungeonState
{
	kIntro = 1,
	kMoveStage = 2,
	kMoveBeforeStage = 3,
	kPlay = 4,
	kStop = 5,
	kResume = 6,
	kReplay = 7,
	kOutro = 8,
}
