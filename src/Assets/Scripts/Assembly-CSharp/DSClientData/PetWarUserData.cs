/*
 * Serializable pet war payload of a nickname and pet infos, with the list starting empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DSClientData
{
	[Serializable]
	public class PetWarUserData
	{
		public string nickname;

		public List<PetWarPetInfo> petInfos;

		public PetWarUserData()
		{
			this.petInfos = new List<PetWarPetInfo>();
		}
	}
}
