// Stands in for UnityEngine.AnimatorStateInfo (the state an Animator plays: name hash and normalized time).
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		public AnimatorStateInfo(int nameHash, float normalizedTime, float length) : this()
		{
			this.nameHash = nameHash;
			this.normalizedTime = normalizedTime;
			this.length = length;
		}

		public int nameHash { get; private set; }
		public float normalizedTime { get; private set; }
		public float length { get; private set; }

		public bool IsName(string name) { return nameHash == Hash(name); }

		// The engine's name hash: CRC-32 of the name's bytes.
		internal static int Hash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			return unchecked((int)~crc);
		}
	}
}
