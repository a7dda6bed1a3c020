/*
 * Keeps the user's hero list and mirrors each hero's passives into the user player's passive
 * registry. Heroes are looked up by id. Adding a single hero registers its main and sub passives
 * at once, while a list swapped in by AddHeroList is registered only when AddHeroPassives is
 * called afterward. The save methods hand off to each hero in list order.
 */
using System;
using System.Collections.Generic;
using PelbeLor.Library;

[Serializable]
public class UserHero
{
	public List<Hero> heros;


    public UserHero()
    {
        heros = new List<Hero>();
    }

    public Hero FindHero(int heroId)
    {
        // Returns null when no hero has that id.
        return heros.Find((x) => { return (x.id == heroId); });
    }
    
    public Hero FindHero(ulong heroInstanceId)
    {
        // Works because Hero sets instanceId from the same dataId as id, so the cast gives back
        // the id.
        return FindHero((int)heroInstanceId);
    }
    
    public void AddHeroList(List<Hero> heros)
    {
        // Takes the given list reference itself and registers no passives.
        this.heros = heros;
    }

	/* 
     * Passive 추가한다.
     */ 
	public void AddHeroPassives()
	{
		for (int i = 0; i < heros.Count; ++i)
		{
			addHeroPassive(heros[i]);
		}
	}

    public void AddHero(Hero hero)
    {
        heros.Add(hero);
		addHeroPassive(hero);
    }

    public bool ContainHeroId(int heroId)
    {
        return !(heros.Find((x) => { return (x.id == heroId); }) == null);
    }

    public void RemoveHero(Hero hero)
    {
        // Passives already registered for this hero stay in userPassive.
        heros.Remove(hero);
    }

	private void addHeroPassive(Hero hero)
	{
		for (int i = 0; i < hero.passives.Count; ++i)
		{
			TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.AddPassive(hero.passives[i]);
		}

		for (int i = 0; i < hero.subPassives.Count; ++i)
		{
			TMonoSingleton<UserManager>.Instance.userPlayer.userPassive.AddPassive(hero.subPassives[i]);
		}
	}

	public void SaveAllHeroInfos()
	{
		for (int i = 0; i < heros.Count; i++)
		{
			heros[i].SaveHeroData();
		}
	}

	public void ClearEquipmentLevelSaveAllHeroInfos()
	{
		for (int i = 0; i < heros.Count; ++i)
		{
			heros[i].ClearEquipmentSaveHeroData();
		}
	}
}
