public interface IPassiveTarget
{
    bool ToTarget(Passive passive);
    bool EndPassive(Passive passive);
    bool IsApplied(Passive passive);
}
