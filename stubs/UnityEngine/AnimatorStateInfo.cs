// Stands in for UnityEngine.AnimatorStateInfo (the state an Animator plays: its name hash and normalized time).
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		private int _shortNameHash;

		// fullName is "Layer.State".
		internal AnimatorStateInfo(string fullName, float normalizedTime, float length) : this()
		{
			nameHash = Hash(fullName);
			_shortNameHash = Hash(fullName.Substring(fullName.IndexOf('.') + 1));
			this.normalizedTime = normalizedTime;
			this.length = length;
		}

		public int nameHash { get; private set; }
		public float normalizedTime { get; private set; }
		public float length { get; private set; }

		// The full "Layer.State" name or the state's own name.
		public bool IsName(string name)
		{
			int h = Hash(name);
			return nameHash != 0 && (h == nameHash || h == _shortNameHash);
		}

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
