/*
 * Acts as a single shared registry of game data tables. Each storage object is built from
 * m_kDatabasePath on its first read and cached until ResetDataStorage clears them all. Every lazy
 * getter follows the same pattern: check the field for null, construct the storage, and log how
 * many seconds construction took under the "uni" tag. Initialize builds the string bag eagerly.
 * The CheckReadLogicData coroutine warms 27 of the storages in a fixed order, reporting fractional
 * progress to a callback and yielding at a few points so the frame loop can continue.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using PelbeLor.Library;

/// <summary>
/// 로직에서 사용하는 데이터들
/// </summary>
public class LogicDataManager : TMonoSingleton<LogicDataManager>
{
    /// <summary>
    /// 던전몬스터 배치 정보
    /// </summary>
    private DungeonCreatureBatchDataStorage m_dungeonCreatureBatchDataStorage = null;
    /// <summary>
    /// The storage is built on the first read and then cached. Later reads return the same instance
    /// until ResetDataStorage nulls the field, and the next read after that builds a fresh one.
    /// There is no lock around the null check. This one is the first storage touched by
    /// CheckReadLogicData, so it accounts for the first 1/27 of its progress.
    /// </summary>
    public DungeonCreatureBatchDataStorage DungeonCreatureBatchDataStorage
    {
        get
        {
            if (m_dungeonCreatureBatchDataStorage == null)
            {
                // Wall-clock time is captured before construction so that the elapsed time of the
                // constructor alone can be logged. Construction is the step that reads from the
                // database path.
                var time_start = DateTime.Now;
                m_dungeonCreatureBatchDataStorage = new DungeonCreatureBatchDataStorage(m_kDatabasePath);
                // The elapsed time is written in seconds as a double. For example, a constructor
                // that takes 250 ms logs "DungeonCreatureBatchDataStorage >>> 0.25" under the
                // "uni" tag.
                TextLogWriter.Write("uni", "DungeonCreatureBatchDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_dungeonCreatureBatchDataStorage;
        }
    }

    /// <summary>
    /// 씬 연출 정보
    /// </summary>
    private SceneDataStorage m_sceneDataStorage = null;
    /// <summary>
    /// CheckReadLogicData does not touch this storage. It is built on demand the first time any
    /// caller reads this property, and that read pays the construction cost.
    /// </summary>
    public SceneDataStorage SceneDataStorage
    {
        get
        {
            if (m_sceneDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_sceneDataStorage = new SceneDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "SceneDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_sceneDataStorage;
        }
    }

    /// <summary>
    /// 배틀액팅 정보 
    /// </summary>
    private BattleStoryDataStorage m_battleStoryDataStorage = null;
    /// <summary>
    /// This is the second storage preloaded by CheckReadLogicData, so reading it there moves
    /// progress to 2/27.
    /// </summary>
    public BattleStoryDataStorage BattleStoryDataStorage
    {
        get
        {
            if (m_battleStoryDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_battleStoryDataStorage = new BattleStoryDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "BattleStoryDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_battleStoryDataStorage;
        }
    }

    /// <summary>
    /// 장비 정보
    /// </summary>
    private EquipmentDataStorage m_equipmentDataStorage = null;

    /// <summary>
    /// 펫 상태 정보
    /// </summary>
    private PetStatusDataStorage m_petStatusDataStorage = null;

    /// <summary>
    /// 몬스터 정보
    /// </summary>
    private MonsterDataStorage m_monsterDataStorage = null;
    /// <summary>
    /// CheckReadLogicData preloads this storage third, taking progress to 3/27. Like the other
    /// getters, it constructs the storage synchronously in whichever frame first reads it.
    /// </summary>
    public MonsterDataStorage MonsterDataStorage
    {
        get
        {
            if (m_monsterDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_monsterDataStorage = new MonsterDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "MonsterDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);

            }

            return m_monsterDataStorage;
        }
    }

    /// <summary>
    /// 몬스터 생성 정보
    /// </summary>
    private MonsterPosGroupDataStorage m_monsterPosGroupDataStorage = null;
    /// <summary>
    /// CheckReadLogicData reads this storage fourth. Right after building it, that coroutine yields
    /// one frame before reporting 4/27.
    /// </summary>
    public MonsterPosGroupDataStorage MonsterPosGroupDataStorage
    {
        get
        {
            if (m_monsterPosGroupDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_monsterPosGroupDataStorage = new MonsterPosGroupDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "MonsterPosGroupDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);

            }

            return m_monsterPosGroupDataStorage;
        }
    }

    /// <summary>
    /// 몬스터 그룹 정보
    /// </summary>
    private MonsterGroupDataStorage m_monsterGroupDataStorage = null;
    /// <summary>
    /// This storage is absent from the CheckReadLogicData sequence, so its first read happens
    /// lazily wherever it is first needed.
    /// </summary>
    public MonsterGroupDataStorage MonsterGroupDataStorage
    {
        get
        {
            if (m_monsterGroupDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_monsterGroupDataStorage = new MonsterGroupDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "MonsterGroupDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_monsterGroupDataStorage;
        }
    }

    /// <summary>
    /// 캐릭터 정보
    /// </summary>
    private CharacterDataStorage m_characterDataStorage = null;
    /// <summary>
    /// CheckReadLogicData preloads this storage fifth (5/27).
    /// </summary>
    public CharacterDataStorage CharacterDataStorage
    {
        get
        {
            if (m_characterDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_characterDataStorage = new CharacterDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "CharacterDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_characterDataStorage;
        }
    }

    /// <summary>
    /// 펫 정보
    /// </summary>
    private PetDataStorage m_petDataStorage = null;
    /// <summary>
    /// This is the sixth preloaded storage (6/27).
    /// </summary>
    public PetDataStorage PetDataStorage
    {
        get
        {
            if (m_petDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_petDataStorage = new PetDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "PetDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_petDataStorage;
        }
    }

    /// <summary>
    /// 패시브 그룹 정보
    /// </summary>
    private PassiveGroupDataStorage m_passiveGroupDataStorage = null;
    /// <summary>
    /// This is the seventh preloaded storage. The coroutine yields a frame after building it and
    /// before reporting 7/27.
    /// </summary>
    public PassiveGroupDataStorage PassiveGroupDataStorage
    {
        get
        {
            if (m_passiveGroupDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_passiveGroupDataStorage = new PassiveGroupDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "PassiveGroupDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_passiveGroupDataStorage;
        }
    }

    /// <summary>
    /// 패시브 정보
    /// </summary>
    private PassiveDataStorage m_passiveDataStorage = null;
    /// <summary>
    /// This is the eighth preloaded storage, also followed by a one-frame yield before 8/27 is
    /// reported.
    /// </summary>
    public PassiveDataStorage PassiveDataStorage
    {
        get
        {
            if (m_passiveDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_passiveDataStorage = new PassiveDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "PassiveDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_passiveDataStorage;
        }
    }

    /// <summary>
    /// 글로벌 벨류 정보
    /// </summary>
    private GlobalValueDataStorage m_globalValueDataStorage = null;
    /// <summary>
    /// This is the ninth preloaded storage (9/27).
    /// </summary>
    public GlobalValueDataStorage GlobalValueDataStorage
    {
        get
        {
            if (m_globalValueDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_globalValueDataStorage = new GlobalValueDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "GlobalValueDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_globalValueDataStorage;
        }
    }

    /// <summary>
    /// 보물상자 정보
    /// </summary>
    private TreasureDataStorage m_treasureDataStorage = null;
    /// <summary>
    /// This is the tenth preloaded storage (10/27).
    /// </summary>
    public TreasureDataStorage TreasureDataStorage
    {
        get
        {
            if (m_treasureDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_treasureDataStorage = new TreasureDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "TreasureDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);

            }

            return m_treasureDataStorage;
        }
    }

    /// <summary>
    /// 환생 정보
    /// </summary>
    private ReincarnationDataStorage m_reincarnationDataStorage = null;
    /// <summary>
    /// This is the eleventh preloaded storage (11/27).
    /// </summary>
    public ReincarnationDataStorage ReincarnationDataStorage
    {
        get
        {
            if (m_reincarnationDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_reincarnationDataStorage = new ReincarnationDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "ReincarnationDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_reincarnationDataStorage;
        }
    }

    /// <summary>
    /// 배틀데이터 리스트
    /// </summary>
    private BattleTotalListDataStorage m_battleTotalListDataStorage = null;
    /// <summary>
    /// This is the twelfth preloaded storage. The coroutine yields a frame after it before
    /// reporting 12/27.
    /// </summary>
    public BattleTotalListDataStorage BattleTotalListDataStorage
    {
        get
        {
            if (m_battleTotalListDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_battleTotalListDataStorage = new BattleTotalListDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "BattleTotalListDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);

            }

            return m_battleTotalListDataStorage;
        }
    }

    /// <summary>
    /// 배틀데이터
    /// </summary>
    private BattleTotalDataStorage m_battleTotalDataStorage = null;
    /// <summary>
    /// This is the thirteenth preloaded storage (13/27). It is separate from the list storage
    /// above, and each one has its own cache field and reset.
    /// </summary>
    public BattleTotalDataStorage BattleTotalDataStorage
    {
        get
        {
            if (m_battleTotalDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_battleTotalDataStorage = new BattleTotalDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "BattleTotalDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_battleTotalDataStorage;
        }
    }

    /// <summary>
    /// 뽑기 테이블 정보
    /// </summary>
    private RandomTableDataStorage m_randomTableDataStorage = null;
    /// <summary>
    /// This is the fourteenth preloaded storage (14/27).
    /// </summary>
    public RandomTableDataStorage RandomTableDataStorage
    {
        get
        {
            if (m_randomTableDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_randomTableDataStorage = new RandomTableDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "RandomTableDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_randomTableDataStorage;
        }
    }

    /// <summary>
    /// 미션 정보
    /// </summary>
    private MissionDataStorage m_missionDataStorage = null;
    /// <summary>
    /// This is the fifteenth preloaded storage (15/27).
    /// </summary>
    public MissionDataStorage MissionDataStorage
    {
        get
        {
            if (m_missionDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_missionDataStorage = new MissionDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "MissionDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_missionDataStorage;
        }
    }

    /// <summary>
    /// 스트링 정보
    /// </summary>
    private StringBagStorage m_stringBagStorage = null;
    /// <summary>
    /// Besides constructing the bag, this getter sets EnableStringBag to true, but only on the read
    /// that constructs it. If Initialize has already filled m_stringBagStorage, this branch is
    /// skipped and the getter just returns the instance built there.
    /// </summary>
    public StringBagStorage StringBagStorage
    {
        get
        {
            if (m_stringBagStorage == null)
            {
                var time_start = DateTime.Now;
                m_stringBagStorage = new StringBagStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "StringBagStorage >>> " + (DateTime.Now - time_start).TotalSeconds);

                // The flag is raised only after the constructor returns. A constructor that throws
                // leaves both the field null and the flag unchanged.
                EnableStringBag = true;
            }

            return m_stringBagStorage;
        }
    }

    /// <summary>
    /// Within this class the flag is only ever set to true, in Initialize and in the string bag
    /// getter. ResetDataStorage leaves it as it was, so after a reset it can read true while
    /// m_stringBagStorage is null until the getter rebuilds it.
    /// </summary>
    public bool EnableStringBag;

    /// <summary>
    /// 스토어 테이블 데이터
    /// </summary>
    private StoreDataStorage m_storeDataStorage = null;
    /// <summary>
    /// This is the seventeenth preloaded storage (17/27), read right after the string bag.
    /// </summary>
    public StoreDataStorage StoreDataStorage
    {
        get
        {
            if (m_storeDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_storeDataStorage = new StoreDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "StoreDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_storeDataStorage;
        }
    }

    /// <summary>
    /// 소환 상품 정보
    /// </summary>
    private StoreSummonDataStorage m_storeSummonDataStorage = null;
    /// <summary>
    /// This is the eighteenth preloaded storage (18/27).
    /// </summary>
    public StoreSummonDataStorage StoreSummonDataStorage
    {
        get
        {
            if (m_storeSummonDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_storeSummonDataStorage = new StoreSummonDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "StoreSummonDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_storeSummonDataStorage;
        }
    }

    /// <summary>
    /// 스토어 제품
    /// </summary>
    private StoreProductDataStorage m_storeProductDataStorage = null;
    /// <summary>
    /// This is the nineteenth preloaded storage (19/27).
    /// </summary>
    public StoreProductDataStorage StoreProductDataStorage
    {
        get
        {
            if (m_storeProductDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_storeProductDataStorage = new StoreProductDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "StoreProductDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_storeProductDataStorage;
        }
    }

    /// <summary>
    /// 패키지 정보
    /// </summary>
    private StorePackageDataStorage m_storePackageDataStorage = null;
    /// <summary>
    /// This is the twentieth preloaded storage (20/27). It is a different type and field from
    /// PackageTableDataStorage further down.
    /// </summary>
    public StorePackageDataStorage StorePackageDataStorage
    {
        get
        {
            if (m_storePackageDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_storePackageDataStorage = new StorePackageDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "StorePackageDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_storePackageDataStorage;
        }
    }

    /// <summary>
    /// 스토어 인앱 제품
    /// </summary>
    private StoreIAPDataStorage m_storeiapDataStorage = null;
    /// <summary>
    /// The backing field name uses lowercase "iap" while the property and type use "IAP". This is
    /// the twenty-first preloaded storage (21/27).
    /// </summary>
    public StoreIAPDataStorage StoreIAPDataStorage
    {
        get
        {
            if (m_storeiapDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_storeiapDataStorage = new StoreIAPDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "StoreIAPDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_storeiapDataStorage;
        }
    }

    /// <summary>
    /// 로딩화면 팁
    /// </summary>
    private LoadingTipDataStorage m_loadingTipDataStorage = null;
    /// <summary>
    /// This is the twenty-second preloaded storage (22/27).
    /// </summary>
    public LoadingTipDataStorage LoadingTipDataStorage
    {
        get
        {
            if (m_loadingTipDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_loadingTipDataStorage = new LoadingTipDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "LoadingTipDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_loadingTipDataStorage;
        }
    }

    /// <summary>
    /// 우편함 정보
    /// </summary>
    private MailDataStorage m_mailDataStorage = null;
    /// <summary>
    /// This is the twenty-third preloaded storage (23/27).
    /// </summary>
    public MailDataStorage MailDataStorage
    {
        get
        {
            if (m_mailDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_mailDataStorage = new MailDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "MailDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_mailDataStorage;
        }
    }

    /// <summary>
    /// 출석 정보
    /// </summary>
    private AttendanceDataStorage m_attendanceDataStorage = null;
    /// <summary>
    /// This is the twenty-fourth preloaded storage (24/27).
    /// </summary>
    public AttendanceDataStorage AttendanceDataStorage
    {
        get
        {
            if (m_attendanceDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_attendanceDataStorage = new AttendanceDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "AttendanceDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_attendanceDataStorage;
        }
    }

    /// <summary>
    /// 튜토리얼 정보
    /// </summary>
    private TutorialDataStorage m_tutorialDataStorage = null;
    /// <summary>
    /// This is the twenty-fifth preloaded storage (25/27).
    /// </summary>
    public TutorialDataStorage TutorialDataStorage
    {
        get
        {
            if (m_tutorialDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_tutorialDataStorage = new TutorialDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "TutorialDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_tutorialDataStorage;
        }
    }

    /// <summary>
    /// 업적 정보
    /// </summary>
    private GameserviceAchivementDataStorage m_achivementDataStorage = null;
    /// <summary>
    /// The property name, the field and the logged label differ. The property is
    /// AchivementDataStorage, but the log line names the type GameserviceAchivementDataStorage, so
    /// search logs by the type name. It is the twenty-sixth preloaded storage (26/27).
    /// </summary>
    public GameserviceAchivementDataStorage AchivementDataStorage
    {
        get
        {
            if (m_achivementDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_achivementDataStorage = new GameserviceAchivementDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "GameserviceAchivementDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_achivementDataStorage;
        }
    }

    /// <summary>
    /// 게임 팁
    /// </summary>
    private GameTipDataStorage m_gameTipDataStorage = null;
    /// <summary>
    /// This is the last storage CheckReadLogicData reads. After it, the coroutine reports
    /// completion as (true, 1) rather than 27/27.
    /// </summary>
    public GameTipDataStorage GameTipDataStorage
    {
        get
        {
            if (m_gameTipDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_gameTipDataStorage = new GameTipDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "GameTipDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_gameTipDataStorage;
        }
    }

    /// <summary>
    /// 단어 필터
    /// </summary>
    private WordFilterDataStorage m_wordFilterDataStorage = null;
    /// <summary>
    /// This storage is not preloaded, so the first text check that reads it triggers its
    /// construction.
    /// </summary>
    public WordFilterDataStorage WordFilterDataStorage
    {
        get
        {
            if (m_wordFilterDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_wordFilterDataStorage = new WordFilterDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "WordFilterDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_wordFilterDataStorage;
        }
    }

    /// <summary>
    /// 랭킹 정보
    /// </summary>
    private ContentsRankDataStorage m_contentsRankDataStorage = null;
    /// <summary>
    /// This storage is not preloaded and is built lazily on first access.
    /// </summary>
    public ContentsRankDataStorage ContentsRankDataStorage
    {
        get
        {
            if (m_contentsRankDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_contentsRankDataStorage = new ContentsRankDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "ContentsRankDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_contentsRankDataStorage;
        }
    }

    /// <summary>
    /// 패키지 정보
    /// </summary>
    private PackageTableDataStorage m_packageTableDataStorage = null;
    /// <summary>
    /// This storage is not preloaded. It is separate from StorePackageDataStorage and has its own
    /// cache and reset line.
    /// </summary>
    public PackageTableDataStorage PackageTableDataStorage
    {
        get
        {
            if (m_packageTableDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_packageTableDataStorage = new PackageTableDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "PackageTableDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_packageTableDataStorage;
        }
    }

    /// <summary>
    /// The field is cleared by ResetDataStorage like the others.
    /// </summary>
    private BattleMonsterAttackDataStorage m_battleMonsterAttackDataStorage = null;
    /// <summary>
    /// This storage is not preloaded and is built lazily on first read.
    /// </summary>
    public BattleMonsterAttackDataStorage BattleMonsterAttackDataStorage
    {
        get
        {
            if (m_battleMonsterAttackDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_battleMonsterAttackDataStorage = new BattleMonsterAttackDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "BattleMonsterAttackDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }
            return m_battleMonsterAttackDataStorage;
        }
    }

    /// <summary>
    /// 마릿수 공격
    /// </summary>
    private BattleMonsterAttackMonsterDataStorage m_battleMonsterAttackMonsterDataStorage = null;
    /// <summary>
    /// This storage is not preloaded and is built lazily on first read.
    /// </summary>
    public BattleMonsterAttackMonsterDataStorage BattleMonsterAttackMonsterDataStorage
    {
        get
        {
            if (m_battleMonsterAttackMonsterDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_battleMonsterAttackMonsterDataStorage = new BattleMonsterAttackMonsterDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "BattleMonsterAttackMonsterDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }
            return m_battleMonsterAttackMonsterDataStorage;
        }
    }

    /// <summary>
    /// 펫대전 BOT 정보
    /// </summary>
    private PetWarBotDataStorage m_petWarBotDataStorage = null;
    /// <summary>
    /// This storage is not preloaded and is built lazily on first read.
    /// </summary>
    public PetWarBotDataStorage PetWarBotDataStorage
    {
        get
        {
            if (m_petWarBotDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_petWarBotDataStorage = new PetWarBotDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "PetWarBotDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }
            return m_petWarBotDataStorage;
        }
    }

    /// <summary>
    /// 심볼 데미지
    /// </summary>
    private SymbolDamageDataStorage m_symbolDamageDataStorage = null;
    /// <summary>
    /// This storage is not preloaded and is built lazily on first read.
    /// </summary>
    public SymbolDamageDataStorage SymbolDamageDataStorage
    {
        get
        {
            if (m_symbolDamageDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_symbolDamageDataStorage = new SymbolDamageDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "SymbolDamageDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }
            return m_symbolDamageDataStorage;
        }
    }

    /// <summary>
    /// 배틀 스토리 랜덤박스 정보
    /// </summary>
    private BattleStoryRandomBoxDataStorage m_battleStoryRandomBoxDataStorage = null;
    /// <summary>
    /// This storage is not preloaded. It has its own cache, independent of BattleStoryDataStorage.
    /// </summary>
    public BattleStoryRandomBoxDataStorage BattleStoryRandomBoxDataStorage
    {
        get
        {
            if (m_battleStoryRandomBoxDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_battleStoryRandomBoxDataStorage = new BattleStoryRandomBoxDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "BattleStoryRandomBoxDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_battleStoryRandomBoxDataStorage;
        }
    }

    /// <summary>
    /// 캐릭터 레벨 정보
    /// </summary>
    private CharacterLevelDataStorage m_characterLevelDataStorage = null;
    /// <summary>
    /// This storage is not preloaded and is built lazily on first read.
    /// </summary>
    public CharacterLevelDataStorage CharacterLevelDataStorage
    {
        get
        {
            if (m_characterLevelDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_characterLevelDataStorage = new CharacterLevelDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "CharacterLevelDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_characterLevelDataStorage;
        }
    }

    /// <summary>
    /// 의상 정보
    /// </summary>
    private CollectionDataStorage m_collectionDataStorage = null;
    /// <summary>
    /// This storage is not preloaded and is built lazily on first read.
    /// </summary>
    public CollectionDataStorage CollectionDataStorage
    {
        get
        {
            if (m_collectionDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_collectionDataStorage = new CollectionDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "CollectionDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_collectionDataStorage;
        }
    }

    /// <summary>
    /// 장비 정보
    /// </summary>
    public EquipmentDataStorage EquipmentDataStorage
    {
        // The backing field m_equipmentDataStorage is declared near the top of the class,
        // separately from this property. It is still cleared by ResetDataStorage, and the property
        // is not part of the preload sequence.
        get
        {
            if (m_equipmentDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_equipmentDataStorage = new EquipmentDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "EquipmentDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_equipmentDataStorage;
        }
    }

    /// <summary>
    /// 펫 상태 정보
    /// </summary>
    public PetStatusDataStorage PetStatusDataStorage
    {
        // Its field m_petStatusDataStorage is also declared near the top. This storage is
        // lazy-only and is cleared by ResetDataStorage.
        get
        {
            if (m_petStatusDataStorage == null)
            {
                var time_start = DateTime.Now;
                m_petStatusDataStorage = new PetStatusDataStorage(m_kDatabasePath);
                TextLogWriter.Write("uni", "PetStatusDataStorage >>> " + (DateTime.Now - time_start).TotalSeconds);
            }

            return m_petStatusDataStorage;
        }
    }

    /// <summary>
    /// Every getter passes this value to its storage constructor. C# runs field initializers before
    /// any constructor or getter, so declaring it below the getters does not matter.
    /// </summary>
    private string m_kDatabasePath = string.Empty;



    // 생성자.
    public LogicDataManager()
    {
    }

    /// <summary>
    /// 초기화
    /// </summary>
    public override void Initialize()
    {
        // The string bag is created directly here instead of through the getter. As a result, no
        // timing line is logged, and the literal string.Empty is passed rather than
        // m_kDatabasePath. Later getter reads return this instance until ResetDataStorage clears
        // it.
        m_stringBagStorage = new StringBagStorage(string.Empty);
        // The flag is set here because the getter's branch that sets it will not run while this
        // instance is cached.
        EnableStringBag = true;
    }

    /// <summary>
    /// 해제
    /// </summary>
    public override void Destroy()
    {

    }

    /// <summary>
    /// 데이터 스토리지 모두 알고 다시 읽을 수 있게 날려버리는 펑션
    /// </summary>
    public void ResetDataStorage()
    {
        // Every one of the cached storage fields is nulled, so the next read of each property
        // constructs a fresh instance from m_kDatabasePath. Instances that callers already hold
        // stay alive and unchanged. EnableStringBag is left as it was.
        m_dungeonCreatureBatchDataStorage = null;

        m_sceneDataStorage = null;
        m_battleStoryDataStorage = null;
        m_equipmentDataStorage = null;
        m_petStatusDataStorage = null;

        //몬스터 정보
        m_monsterDataStorage = null;

        //몬스터 소환정보 
        m_monsterPosGroupDataStorage = null;

        m_monsterGroupDataStorage = null;

        m_characterDataStorage = null;
        m_petDataStorage = null;

        m_passiveGroupDataStorage = null;
        m_passiveDataStorage = null;
        m_globalValueDataStorage = null;
        m_treasureDataStorage = null;
        m_reincarnationDataStorage = null;
        m_battleTotalListDataStorage = null;
        m_battleTotalDataStorage = null;
        m_randomTableDataStorage = null;
        m_missionDataStorage = null;

        //문장 데이터
        m_stringBagStorage = null;
        // The five store-related storages are cleared together and rebuilt independently on their
        // next reads.
        m_storeDataStorage = null;
        m_storeSummonDataStorage = null;
        m_storeProductDataStorage = null;
        m_storePackageDataStorage = null;
        m_storeiapDataStorage = null;

        //Hud 로딩팁
        m_loadingTipDataStorage = null;
        
        //우편
        m_mailDataStorage = null;
        //출석
        m_attendanceDataStorage = null;
        m_tutorialDataStorage = null;
        m_achivementDataStorage = null;
        m_gameTipDataStorage = null;
        m_wordFilterDataStorage = null;
        m_contentsRankDataStorage = null;

        // PackageTable is cleared separately from StorePackage, matching their separate fields.
        m_packageTableDataStorage = null;

        // These storages sit outside the preload sequence, so clearing them only delays their
        // rebuild until the next lazy read.
        m_battleMonsterAttackDataStorage = null;
        m_battleMonsterAttackMonsterDataStorage = null;
        m_petWarBotDataStorage = null;
        m_symbolDamageDataStorage = null;

        m_battleStoryRandomBoxDataStorage = null;
        m_characterLevelDataStorage = null;
        m_collectionDataStorage = null;
    }

    void loadSystem(string path)
    {
    }

    /// <summary>
    /// This is meant to be run as a Unity coroutine. It forces 27 storages to load in a fixed order
    /// by reading their properties, then calls progress with (false, fraction) after each one and
    /// (true, 1) at the end. The progress callback must be non-null, because it is invoked without
    /// a check. Each load runs synchronously inside the property getter. The five yield return null
    /// statements only spread those loads across frames and do not make any single load
    /// asynchronous.
    /// </summary>
    public IEnumerator CheckReadLogicData(System.Action<bool, float> progress)
    {
        // The count matches the number of properties read below. Twenty-six steps report ++current
        // / 27, for example 1/27 ≈ 0.037 after the first and 26/27 ≈ 0.963 after the twenty-sixth,
        // and the last step reports exactly 1. If a storage is added to or removed from this
        // sequence, this number has to change with it.
        float storageCount = 27;
        float current = 0;

        // The variable exists only to give each property read a target so the getter runs. Its
        // value is never used. Assigning each storage to it requires every type here to be
        // assignable to LogicDataStorageBase.
        LogicDataStorageBase storageBase = null;
        // Storages are read through the singleton Instance rather than this. Any storage already
        // cached there, such as the string bag after Initialize, is returned without being
        // rebuilt.
        storageBase = LogicDataManager.Instance.DungeonCreatureBatchDataStorage;
        progress(false, ++current / storageCount);

        storageBase = LogicDataManager.Instance.BattleStoryDataStorage;
        progress(false, ++current / storageCount);

        storageBase = LogicDataManager.Instance.MonsterDataStorage;
        progress(false, ++current / storageCount);

        storageBase = LogicDataManager.Instance.MonsterPosGroupDataStorage;
        // The yield follows the load, so the frame that builds MonsterPosGroupDataStorage ends
        // before its progress value is sent. The caller sees 4/27 on the next frame.
        yield return null;
        progress(false, ++current / storageCount);

        storageBase = LogicDataManager.Instance.CharacterDataStorage;
        progress(false, ++current / storageCount);

        storageBase = LogicDataManager.Instance.PetDataStorage;
        progress(false, ++current / storageCount);

        storageBase = LogicDataManager.Instance.PassiveGroupDataStorage;
        yield return null;
        progress(false, ++current / storageCount);

        storageBase = LogicDataManager.Instance.PassiveDataStorage;
        yield return null;
        progress(false, ++current / storageCount);

        storageBase = LogicDataManager.Instance.GlobalValueDataStorage;
        progress(false, ++current / storageCount);

        storageBase = LogicDataManager.Instance.TreasureDataStorage;
        progress(false, ++current / storageCount);

        storageBase = LogicDataManager.Instance.ReincarnationDataStorage;
        progress(false, ++current / storageCount);

        storageBase = LogicDataManager.Instance.BattleTotalListDataStorage;
        yield return null;
        progress(false, ++current / storageCount);

        storageBase = LogicDataManager.Instance.BattleTotalDataStorage;
        progress(false, ++current / storageCount);

        storageBase = LogicDataManager.Instance.RandomTableDataStorage;
        progress(false, ++current / storageCount);

        storageBase = LogicDataManager.Instance.MissionDataStorage;
        progress(false, ++current / storageCount);

        // If Initialize has already run and no reset has occurred, this read returns the cached
        // bag immediately. After ResetDataStorage, it rebuilds the bag from m_kDatabasePath and
        // sets EnableStringBag.
        storageBase = LogicDataManager.Instance.StringBagStorage;
        yield return null;
        progress(false, ++current / storageCount);

        storageBase = LogicDataManager.Instance.StoreDataStorage;
        progress(false, ++current / storageCount);

        storageBase = LogicDataManager.Instance.StoreSummonDataStorage;
        progress(false, ++current / storageCount);

        storageBase = LogicDataManager.Instance.StoreProductDataStorage;
        progress(false, ++current / storageCount);

        storageBase = LogicDataManager.Instance.StorePackageDataStorage;
        progress(false, ++current / storageCount);

        storageBase = LogicDataManager.Instance.StoreIAPDataStorage;
        progress(false, ++current / storageCount);

        storageBase = LogicDataManager.Instance.LoadingTipDataStorage;
        progress(false, ++current / storageCount);

        storageBase = LogicDataManager.Instance.MailDataStorage;
        progress(false, ++current / storageCount);

        storageBase = LogicDataManager.Instance.AttendanceDataStorage;
        progress(false, ++current / storageCount);

        storageBase = LogicDataManager.Instance.TutorialDataStorage;
        progress(false, ++current / storageCount);

        storageBase = LogicDataManager.Instance.AchivementDataStorage;
        progress(false, ++current / storageCount);

        storageBase = LogicDataManager.Instance.GameTipDataStorage;
        // Completion is signalled with true and exactly 1 instead of 27/27. The caller can key on
        // the flag rather than on a float comparison.
        progress(true, 1);

        // The coroutine ends here without a further frame wait after the completion callback.
        yield break;
    }
}
