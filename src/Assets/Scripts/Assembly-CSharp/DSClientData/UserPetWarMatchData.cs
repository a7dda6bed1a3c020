/*
 * Holds one pet war opponent and converts its PetWarUserData to and from Base64 text. The ranking
 * constructor copies id, rank and score from a RankingMatchInfo and decodes its encoded data. Both
 * directions share one BinaryFormatter whose binder limits which types can come back out.
 */
using SPASProtocol;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace DSClientData
{
	[Serializable]
	public class UserPetWarMatchData
	{
		public string userId;

		public long rank;

		public double score;

		public PetWarUserData decodedData;

		public DateTime time;

		/// <summary>
		/// The binder admits only these types plus primitives and strings, so any new field type in
		/// PetWarUserData must be listed here or decoding throws SerializationException.
		/// </summary>
		private static BinaryFormatter bf = new BinaryFormatter
		{
			Binder = new AllowedTypesBinder(typeof(PetWarUserData), typeof(PetWarPetInfo), typeof(List<PetWarPetInfo>), typeof(List<int>))
		};

		public UserPetWarMatchData()
		{
		}

		public UserPetWarMatchData(RankingMatchInfo matchInfo)
		{
			this.userId = matchInfo.UserID;
			this.rank = matchInfo.Rank;
			this.score = matchInfo.Score;
			this.decodedData = UserPetWarMatchData.DecodeData(matchInfo.EncodedData);
		}

		public static string EncodeData(PetWarUserData decodedData)
		{
			MemoryStream memoryStream = new MemoryStream();
			UserPetWarMatchData.bf.Serialize(memoryStream, decodedData);
			return Convert.ToBase64String(memoryStream.ToArray());
		}

		/// <summary>
		/// Null or empty input returns null, and a root object of another type also yields null
		/// through the as cast. Invalid Base64 throws FormatException.
		/// </summary>
		public static PetWarUserData DecodeData(string encodedData)
		{
			if (string.IsNullOrEmpty(encodedData))
			{
				return null;
			}
			MemoryStream serializationStream = new MemoryStream(Convert.FromBase64String(encodedData));
			return UserPetWarMatchData.bf.Deserialize(serializationStream) as PetWarUserData;
		}
	}
}
