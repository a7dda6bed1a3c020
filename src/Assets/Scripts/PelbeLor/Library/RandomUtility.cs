using System.Collections.Generic;

namespace PelbeLor.Library {
	public static class RandomUtility {

		/// <summary>
		/// (가중치, 결과) 목록에서 가중치에 비례하는 확률로 결과 하나를 뽑는다. 목록이 비었거나 가중치 합이 0 이면 default.
		/// </summary>
		public static T GenerateProbResult<T>(this List<Tuple<int, T>> probList) {
			int index = pickWeightedIndex(probList, x => x.Item1);
			return index < 0 ? default(T) : probList[index].Item2;
		}

		/// <summary>
		/// (아이디, 가중치) 목록에서 서로 다른 아이디 count 개를 가중치에 비례하는 확률로 뽑는다.
		/// </summary>
		public static List<int> GenerateProbResult(List<Tuple<int, int>> probList, int count) {
			List<int> result = new List<int>();
			List<Tuple<int, int>> remains = new List<Tuple<int, int>>(probList);
			while (result.Count < count) {
				int index = pickWeightedIndex(remains, x => x.Item2);
				if (index < 0) {
					break;
				}
				result.Add(remains[index].Item1);
				remains.RemoveAt(index);
			}
			return result;
		}

		private static int pickWeightedIndex<T>(List<T> list, System.Func<T, int> weight) {
			int total = 0;
			for (int i = 0; i < list.Count; i++) {
				total += weight(list[i]);
			}
			if (total <= 0) {
				return -1;
			}
			int pick = UnityEngine.Random.Range(0, total);
			for (int i = 0; i < list.Count; i++) {
				pick -= weight(list[i]);
				if (pick < 0) {
					return i;
				}
			}
			return -1;
		}
	}
}
