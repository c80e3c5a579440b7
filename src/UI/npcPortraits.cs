/// <summary>
/// Non-villager characters with a portrait row in InfoBoxContentFactory.
/// </summary>
public enum npcPortraits
{
	GenericBuilder,
}
