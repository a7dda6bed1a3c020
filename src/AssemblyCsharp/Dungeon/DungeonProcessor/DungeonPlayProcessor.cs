/*
 * Starts the fighting phase of a dungeon and drives the camera and tutorial prompts for the
 * current monster group. Begin moves both players to play, redraws the UI's dead party members,
 * and then reads the group's camera type. A size-type group animates the camera and defers the
 * normal-dungeon checks by 0.3 seconds. Any other type runs those checks at once.
 */
using PelbeLor.Library;

public class DungeonPlayProcessor : IStateProcessor
{
    Dungeon m_parent;

    DungeonPlayProcessor()
    {
    }

    public DungeonPlayProcessor(Dungeon parent)
    {
        m_parent = parent;
    }

    public void Begin()
    {
        playUsers();
        UIGame gameui = TMonoSingleton<UIManager>.Instance.GetUI(UIType.kGame) as UIGame;

        if (null != gameui)
        {
            gameui.DrawCurrentPartyMemeberDiedCreature();
        }
        MonsterPosGroupData groupData = TMonoSingleton<MonsterGroupManager>.Instance.GetCurrentGroupData();
        DungeonCameraType dungeonCameraType = (DungeonCameraType)groupData.camera_type;

        // For groups of any other camera type in a dungeon that is not normal, Begin ends here
        // with no camera change and no tutorial check.
        if (dungeonCameraType == DungeonCameraType.kSize)
        {
            m_parent.DungeonMainCamera.PlayCameraSizeAnimation(groupData.camera_size * CanvasAutoSetResolution.CameraRatio);
            UpdateTimer updateTimer = new UpdateTimer();
            updateTimer.Start(0.3f,
                () =>
                {
                    if (m_parent.GetDungeonType() == DungeonType.kNormal)
                    {
                        // The boss effect appears only when the camera size is at least 9, the
                        // camera is showing and the UI exists. A size of 8.5 skips the effect but
                        // still runs the tutorial checks.
                        if (groupData.camera_size >= 9.0f)
                        {
                            if (m_parent.DungeonMainCamera.IsShowing && null != gameui)
                            {
                                gameui.DisplayBossEffect();
                            }
                        }
                        TMonoSingleton<TutorialManager>.Instance.CheckTutorialOpenCount(TutorialManager.TutorialOpenCondition.kNormalDungeonStage, m_parent.Level);

                        // The reincarnation tutorial is checked only once reincarnationCount is at
                        // least 1.
                        if (TMonoSingleton<UserManager>.Instance.reincarnationCount >= 1)
                        {
                            TMonoSingleton<TutorialManager>.Instance.CheckTutorialOpenCount(TutorialManager.TutorialOpenCondition.kReincarnationAndNormalDungeonStage, m_parent.Level);
                        }
                    }
                }
            );
        }
        else if (m_parent.GetDungeonType() == DungeonType.kNormal)
        {
            TMonoSingleton<TutorialManager>.Instance.CheckTutorialOpenCount(TutorialManager.TutorialOpenCondition.kNormalDungeonStage, m_parent.Level);

            if (TMonoSingleton<UserManager>.Instance.reincarnationCount >= 1)
            {
                TMonoSingleton<TutorialManager>.Instance.CheckTutorialOpenCount(TutorialManager.TutorialOpenCondition.kReincarnationAndNormalDungeonStage, m_parent.Level);
            }
        }
    }

    private void playUsers()
    {
        m_parent.GetUser().ChangeState(PlayerState.kPlay);
        m_parent.GetEnemy().ChangeState(PlayerState.kPlay);
    }

    public void Update(float dt)
    {
    }

    public void End()
    {
    }

    public bool IsInterruptable()
    {
        return true;
    }

    public void Pause(float time)
    {

    }

}
