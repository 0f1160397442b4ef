namespace LitJson
{
	/// <summary>
	/// None stands for JSON null and is the state of a new JsonData.
	/// </summary>
	public enum JsonType
	{
		None,
		Object,
		Array,
		String,
		Int,
		Uint,
		Long,
		Double,
		Boolean
	}
}
