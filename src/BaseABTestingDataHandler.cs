using System;
using System.Collections.Generic;
using Swrve.ResourceManager;

using SwrveSDK = Swrve.SwrveSDK;
using SwrveLogger = Swrve.Messaging.SwrveLogger;
using SwrveResource = Swrve.ResourceManager.SwrveResource;

public class BaseABTestingDataHandler
{
	private Dictionary<string, System.Action<SwrveResource>> _resourceClassMapping;

	public virtual void Init(SwrveSDK swrveSDK) 
	{
		_resourceClassMapping = new Dictionary<string, Action<SwrveResource>>();
	}

	protected void MapResourceClass(string clazz, Action<SwrveResource> handler) 
	{
		_resourceClassMapping[clazz] = handler;
	}

	public virtual void OnDataInvalidated()
	{
	}

	public virtual void OnPreDataProcess()
	{
	}

	public virtual void OnPostDataProcess()
	{
	}

	public void ProcessData()
	{
		OnPreDataProcess();
		foreach(KeyValuePair<string, List<SwrveResource>> kvp in SwrveService.Instance.SDK.ResourceManager.ResourceClasses)
		{
			Action<SwrveResource> handler;

			foreach(SwrveResource res in kvp.Value)
			{
				if(_resourceClassMapping.TryGetValue(kvp.Key, out handler))
				{
					handler(res);
				}
				else
				{
					#if UNITY_EDITOR || U3DXT_ENABLE_LOG
					SwrveLogger.Warning("Unknow class: " + kvp.Key);
					#endif
				}
			}
		}
		OnPostDataProcess();
	}

	protected List<string> ExtractParts(char delimiter, string input)
	{
		List<string> res = new List<string>();
		int index;
		int start;
		int end;
		string trimmedPart;

		index = 0;
		while(index < input.Length)
		{
			start = index;
			index = input.IndexOf(delimiter, start);
			if(index < 0)
			{
				index = input.Length;
			}

			end = (index - 1);
			if(end < 0)
			{
				++index;
				continue;
			}

			while(input[start] == ' ')
			{
				++start;
				if(start >= input.Length)
				{
					break;
				}
			}

			while(end >= start && input[end] == ' ')
			{
				--end;
			}

			trimmedPart = (end >= start) ? input.Substring(start, end-start+1) : string.Empty;
			if(trimmedPart.Length > 0)
			{
				res.Add(trimmedPart);
			}

			++index;
		}

		return res;
	}
}
