/*
 * Starts the fighting phase of a monster-attack battle. Begin puts the user and enemy players into
 * their play state and animates the dungeon camera to size 9, scaled by the screen's CameraRatio.
 */
using PelbeLor.Library;

public class DungeonMonsterAttackPlayProcessor : IStateProcessor
{
    Dungeon m_parent;

    DungeonMonsterAttackPlayProcessor()
    {
    }

    public DungeonMonsterAttackPlayProcessor(Dungeon parent)
    {
        m_parent = parent;
    }

    public void Begin()
    {
        playUsers();
        m_parent.DungeonMainCamera.PlayCameraSizeAnimation(9.0f * CanvasAutoSetResolution.CameraRatio);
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
