namespace DSTable
{
	public static class EnumTypes
	{
		// passive_group's skill_type: an active skill (a skill button in the game UI); other rows are passives.
		public enum PassiveSkillType
		{
			Skill = 1,
		}
	}
}
