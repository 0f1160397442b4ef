/// <summary>
/// Ключи состояний игрока, в которых срабатывает модификатор (ModifierData.StateId).
/// </summary>
public enum ModifierStateKeyStorage
{
    Parry,
    Dash,
    Dash2
}
