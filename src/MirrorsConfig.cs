using System;

/// <summary>
/// Settings of the game-server client. RequestTimeOut is in seconds.
/// </summary>
[Serializable]
public class MirrorsConfig
{
	public float RequestTimeOut = 30;
}

public class UnityMirrorsConfig : UnityConfig<MirrorsConfig>
{
}
