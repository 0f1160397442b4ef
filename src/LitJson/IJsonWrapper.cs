using System.Collections;

namespace LitJson
{
	/// <summary>A JSON value of any kind: what a WrapperFactory makes.</summary>
	public interface IJsonWrapper : IEnumerable
	{
		JsonType GetJsonType();
		/// <summary>
		/// In JsonData a change of type drops the held value, items or members.
		/// </summary>
		void SetJsonType(JsonType type);
		string ToJson();
	}
}
