/// <summary>
/// Audio events that the game names by value rather than by string.
/// </summary>
public class AudioEventDefinition
{
	public enum AudioObjectEvent
	{
		AudioObjectEvent_TallyScreen
	}
}
