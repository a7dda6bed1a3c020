using System;
using System.Collections.Generic;
using PelbeLor.Library;

// Creature 종류별 생성과 상태(AI) 프로세서 등록
public class CreatureFactory
{
    private static Dictionary<CreatureType, Func<CreatureInfo, Creature>> m_createFunc = new Dictionary<CreatureType, Func<CreatureInfo, Creature>>()
    {
        { CreatureType.kCharacter, createCharacter },
        { CreatureType.kPet, createPet },
        { CreatureType.kPetWar, createPetWarCreature },
        { CreatureType.kNormalMonster, createNormalMonster },
        { CreatureType.kObject, createObject }
    };

    public static Creature CreateCreature(CreatureInfo info)
    {
        return m_createFunc[info.type](info);
    }

    // 몬스터 습격 몬스터 (렌더러는 던전이 직접 재사용)
    public static Creature GenerateMonsterAttackMonster(CreatureInfo info, NormalMonsterRenderer renderer)
    {
        MonsterAttackEnemyCreature creature = new MonsterAttackEnemyCreature(renderer, info);
        addMonsterStates(creature, new MonsterAttackCreatureDieProcessor(creature), new MonsterAttackCreatureDieProcessor(creature));
        return creature;
    }

    private static Creature createCharacter(CreatureInfo info)
    {
        Character creature = new Character(new CharacterRenderer(info.id), info);
        addUserCreatureStates(creature, new UserCharacterRunProcessor(creature), new CharacterAttackProcessor(creature));
        creature.GetStateController().AddState(CreatureState.kSkill, new CharacterSkillProcessor(creature));
        return creature;
    }

    private static Creature createPet(CreatureInfo info)
    {
        PetCreature creature = new PetCreature(new PetRenderer(info.id), info);
        addUserCreatureStates(creature, new UserCreatureRunProcessor(creature), new PetAttackProcessor(creature));
        return creature;
    }

    private static Creature createPetWarCreature(CreatureInfo info)
    {
        PetWarCreature creature = new PetWarCreature(new PetRenderer(info.id), info);
        TStateController<CreatureState> machine = creature.GetStateController();
        machine.AddState(CreatureState.kIdle, new CreatureIdleProcessor(creature));
        machine.AddState(CreatureState.kRun, new PetWarCreatureRunProcessor(creature));
        machine.AddState(CreatureState.kIdleRun, new PetWarCreatureRunProcessor(creature));
        machine.AddState(CreatureState.kAttack, new PetWarCreatureAttackProcessor(creature));
        machine.AddState(CreatureState.kDying, new MonsterAttackCreatureDieProcessor(creature));
        machine.AddState(CreatureState.kDie, new MonsterAttackCreatureDieProcessor(creature));
        return creature;
    }

    private static Creature createNormalMonster(CreatureInfo info)
    {
        NormalMonsterCreature creature = new NormalMonsterCreature(TMonoSingleton<MonsterGroupManager>.Instance.GetMonsterRenderer(info.id), info);
        addMonsterStates(creature, new CreatureDieProcessor(creature), new CreatureDieProcessor(creature));
        return creature;
    }

    // 몬스터 습격에서 지키는 알
    private static Creature createObject(CreatureInfo info)
    {
        ObjectCreature creature = new ObjectCreature(new ObjectRenderer(info.id), info);
        TStateController<CreatureState> machine = creature.GetStateController();
        machine.AddState(CreatureState.kIdle, new ObjectIdleProcessor(creature));
        machine.AddState(CreatureState.kDying, new ObjectDieProcessor(creature));
        machine.AddState(CreatureState.kDie, new ObjectDieProcessor(creature));
        return creature;
    }

    // 유저 캐릭터와 펫: 사망 후에는 kDying 에 머물며 부활을 기다림 (CharacterDyingProcessor)
    private static void addUserCreatureStates(Creature creature, IStateProcessor idleRun, IStateProcessor attack)
    {
        TStateController<CreatureState> machine = creature.GetStateController();
        machine.AddState(CreatureState.kIdle, new CreatureIdleProcessor(creature));
        machine.AddState(CreatureState.kRun, new UserCreatureRunProcessor(creature));
        machine.AddState(CreatureState.kIdleRun, idleRun);
        machine.AddState(CreatureState.kBattleIdle, new UserCreatureBattleIdleProcessor(creature));
        machine.AddState(CreatureState.kAttack, attack);
        machine.AddState(CreatureState.kDying, new CharacterDyingProcessor(creature));
    }

    private static void addMonsterStates(Creature creature, IStateProcessor dying, IStateProcessor die)
    {
        TStateController<CreatureState> machine = creature.GetStateController();
        machine.AddState(CreatureState.kIdle, new CreatureIdleProcessor(creature));
        machine.AddState(CreatureState.kRun, new EnemyCreatureRunProcessor(creature));
        machine.AddState(CreatureState.kAttack, new NormalMonsterAttackProcessor(creature));
        machine.AddState(CreatureState.kDying, dying);
        machine.AddState(CreatureState.kDie, die);
    }
}
