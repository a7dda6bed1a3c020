/*
 * Serializable pet war opponent state: match entries, a list of MatchingResultType values, the
 * matching time and a bot flag. Both lists start empty and the flag starts false.
 */
namespace DSClientData
{
	[System.Serializable]
	public class PetWarOpponentListData
	{
		public System.Collections.Generic.List<UserPetWarMatchData> matchDataList;

		public System.Collections.Generic.List<MatchingResultType> foughtFlagList;

		public System.DateTime matchingTime;

		public bool isBot;

		public PetWarOpponentListData()
		{
			this.matchDataList = new System.Collections.Generic.List<UserPetWarMatchData>();
			this.foughtFlagList = new System.Collections.Generic.List<MatchingResultType>();
			this.isBot = false;
		}
	}
}
