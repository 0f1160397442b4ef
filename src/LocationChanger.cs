/*
 * Loads the scene named in location through SceneHelper.ChangeScene whenever LocationChange is
 * called.
 */
using UnityEngine;

public class LocationChanger : MonoBehaviour
{
	#region SerializeFields

	[SerializeField] private string location;

	#endregion

	#region Properties

	private static string[] Locations => SceneKeyStorage.Scenes;

	#endregion

	#region PublicMethods

	public void LocationChange()
	{
		SceneHelper.ChangeScene(location);
	}

	#endregion
}
