
/// <summary>
/// Passive owner of kind kReincarnation with id 0 that is always enabled and does nothing when a
/// passive starts.
/// </summary>
public class ReincarnationPassiveOwner : IPassiveOwner
{
    public ReincarnationPassiveOwner()
    {
    }

    public void StartPassive(Passive passive)
    {
        
    }

    public PassiveOwnerType GetOwnerType()
    {
        return PassiveOwnerType.kReincarnation;
    }

    public ulong GetOwnerId()
    {
        return 0;
    }

    public bool EnableOwner()
    {
        return true;
    }
}
