/*
 * A Zenject installer asset whose InstallBindings is empty, so adding it to a context binds
 * nothing.
 */
using UnityEngine;
using Zenject;

[CreateAssetMenu(fileName = "ScriptableObjectInstaller", menuName = "Installers/ScriptableObjectInstaller")]
public class ScriptableObjectInstaller : ScriptableObjectInstaller<ScriptableObjectInstaller>
{
	public override void InstallBindings()
	{
	}
}
