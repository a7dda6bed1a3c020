/// <summary>
/// Pet attack that reuses the character attack flow and speeds the clip to fit shorter delays: a
/// 1.2 s clip with a 0.6 s delay plays at 2×.
/// </summary>
public class PetAttackProcessor : CharacterAttackProcessor {
    public PetAttackProcessor(Creature parent) : base(parent) {
    }

    protected override float getAttackAnimationSpeed(float attackDelay, float animationTime) {
        return attackDelay < animationTime ? animationTime / attackDelay : 1;
    }
}
