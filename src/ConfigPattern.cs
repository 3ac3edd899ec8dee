using UnityEngine;

/// <summary>
/// Serves one config, read once from the TUnityConfig asset at Resources/Config/&lt;TUnityConfig name&gt;.
/// IsValid tells whether that asset held a config; when it did not, Config is a default one.
/// </summary>
public class ConfigPattern<TConfig, TUnityConfig> where TConfig : class, new() where TUnityConfig : UnityConfig<TConfig>
{
	private static ConfigPattern<TConfig, TUnityConfig> _instance;

	private TConfig _config;
	private bool _isValid;

	public static ConfigPattern<TConfig, TUnityConfig> Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new ConfigPattern<TConfig, TUnityConfig>();
			}
			return _instance;
		}
	}

	public TConfig Config { get { return _config; } }

	private ConfigPattern()
	{
		TUnityConfig asset = Resources.Load("Config/" + typeof(TUnityConfig).Name, typeof(TUnityConfig)) as TUnityConfig;
		_isValid = asset != null && asset.Config != null;
		_config = _isValid ? asset.Config : new TConfig();
	}

	public bool IsValid()
	{
		return _isValid;
	}
}
