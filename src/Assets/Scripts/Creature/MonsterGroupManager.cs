using System.Collections.Generic;
using PelbeLor.Library;

// 현재 몬스터 그룹의 몬스터 렌더러 풀 (몬스터 id 별로 재사용)
public class MonsterGroupManager : TMonoSingleton<MonsterGroupManager>
{
    private MonsterPosGroupData m_currentGroupData;
    private Dictionary<CreatureRenderer, int> m_rendererIds;
    private Dictionary<int, Queue<NormalMonsterRenderer>> m_freeRenderers;

    public override void Initialize()
    {
        m_currentGroupData = null;
        m_rendererIds = new Dictionary<CreatureRenderer, int>();
        m_freeRenderers = new Dictionary<int, Queue<NormalMonsterRenderer>>();
    }

    public override void Destroy()
    {
        ClearMonsterRenderers();
    }

    public MonsterPosGroupData GetCurrentGroupData()
    {
        return m_currentGroupData;
    }

    public bool IsEqualGroupData(MonsterPosGroupData groupData)
    {
        return m_currentGroupData == groupData;
    }

    public void UpdateMonsterRenderers(MonsterPosGroupData groupData)
    {
        m_currentGroupData = groupData;

        List<int> monsters = TMonoSingleton<LogicDataManager>.Instance.MonsterGroupDataStorage.MonsterGroupDataDict[groupData.monster_group_id].monsters;
        for (int i = 0; i < monsters.Count; i++)
        {
            FreeMonsterRenderer(GetMonsterRenderer(monsters[i]));
        }
    }

    public NormalMonsterRenderer GetMonsterRenderer(int monsterId)
    {
        Queue<NormalMonsterRenderer> freeRenderers;
        if (m_freeRenderers.TryGetValue(monsterId, out freeRenderers) && freeRenderers.Count > 0)
        {
            NormalMonsterRenderer renderer = freeRenderers.Dequeue();
            renderer.GetRootObject().SetActive(true);
            return renderer;
        }

        NormalMonsterRenderer newRenderer = new NormalMonsterRenderer(monsterId);
        m_rendererIds.Add(newRenderer, monsterId);
        return newRenderer;
    }

    // 풀에 없는 렌더러(몬스터 습격 던전이 직접 관리)는 그대로 둠
    public void FreeMonsterRenderer(CreatureRenderer renderer)
    {
        int monsterId;
        if (!m_rendererIds.TryGetValue(renderer, out monsterId))
            return;

        renderer.GetRootObject().SetActive(false);

        if (!m_freeRenderers.ContainsKey(monsterId))
            m_freeRenderers.Add(monsterId, new Queue<NormalMonsterRenderer>());
        m_freeRenderers[monsterId].Enqueue(renderer as NormalMonsterRenderer);
    }

    public void ClearMonsterRenderers()
    {
        foreach (CreatureRenderer renderer in m_rendererIds.Keys)
        {
            renderer.Dispose();
        }

        Initialize();
    }
}
