/*
 * Data page holding a list of id, title and message entries, which stay editable on the asset
 * because the entry class is serializable.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class EmbeddedMessagesData : DataPage {

	#region values

	public List<EmbeddedMessage> EmbeddedMessages = new List<EmbeddedMessage>();	

	#endregion

	#region classes

	[Serializable]
	public class EmbeddedMessage
	{
		public string Id;
		public string Title;
		public string Message;
	}

	#endregion
}
