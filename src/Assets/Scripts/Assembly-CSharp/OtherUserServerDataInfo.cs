/*
 * Wraps another user's public data entry from the server. It keeps the key, user id and raw
 * encoded string next to the decoded UserDefaultRankingTypeData. Encoding binary-serializes that
 * object to Base64, and decoding reverses it through a shared formatter whose binder rejects
 * unlisted types.
 */
using SPASProtocol;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class OtherUserServerDataInfo
{
	public string key;

	public string userID;

	public string encodedData;

	public UserDefaultRankingTypeData decodedData;

	/// <summary>
	/// Decoding happens here, so bad Base64 or a rejected type throws from the constructor, while
	/// empty data leaves decodedData null.
	/// </summary>
	public OtherUserServerDataInfo(UserPublicDataInfo serverInfo)
	{
		this.key = serverInfo.DataKey;
		this.userID = serverInfo.UserID;
		this.encodedData = serverInfo.EncodedData;
		this.decodedData = OtherUserServerDataInfo.DecodeUserData(serverInfo.EncodedData);
	}

	public static string EncodeUserData(UserDefaultRankingTypeData decodedData)
	{
		MemoryStream memoryStream = new MemoryStream();
		OtherUserServerDataInfo.bf.Serialize(memoryStream, decodedData);
		return Convert.ToBase64String(memoryStream.ToArray());
	}

	public static UserDefaultRankingTypeData DecodeUserData(string encodedData)
	{
		if (string.IsNullOrEmpty(encodedData))
		{
			return null;
		}
		MemoryStream serializationStream = new MemoryStream(Convert.FromBase64String(encodedData));
		return OtherUserServerDataInfo.bf.Deserialize(serializationStream) as UserDefaultRankingTypeData;
	}

	/// <summary>
	/// New field types added to UserDefaultRankingTypeData must be listed here, or decoding throws
	/// SerializationException.
	/// </summary>
	private static BinaryFormatter bf = new BinaryFormatter
	{
		Binder = new AllowedTypesBinder(typeof(UserDefaultRankingTypeData), typeof(RankingUserPetInfo), typeof(List<RankingUserPetInfo>))
	};
}
