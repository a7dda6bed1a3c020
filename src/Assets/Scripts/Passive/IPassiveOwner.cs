public interface IPassiveOwner
{
    void StartPassive(Passive passive);
    PassiveOwnerType GetOwnerType();
    ulong GetOwnerId();
    bool EnableOwner();
}
