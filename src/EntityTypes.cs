
/// <summary>
/// Exposes fixed arrays of TypeReference wrappers for the enemy classes and the player classes, so
/// entity types can be listed without naming each class. The arrays are static readonly, but their
/// elements can still be replaced by a caller.
/// </summary>
public static class EntityTypes
{
    /// <summary>
    /// Fourteen enemy types, kept in this order, so an index into the array shifts if an entry is
    /// inserted.
    /// </summary>
    public static readonly TypeReferences.TypeReference[] EnemyTypes = new TypeReferences.TypeReference[]
	{
		new TypeReferences.TypeReference(typeof(Rabbit)),
		new TypeReferences.TypeReference(typeof(Bird)),
		new TypeReferences.TypeReference(typeof(Boar)),
		new TypeReferences.TypeReference(typeof(Werewolf)),
		new TypeReferences.TypeReference(typeof(PechenegGray)),
		new TypeReferences.TypeReference(typeof(PechenegRed)),
		new TypeReferences.TypeReference(typeof(PechenegArcher)),
		new TypeReferences.TypeReference(typeof(PechenegShield)),
		new TypeReferences.TypeReference(typeof(Mole)),
		new TypeReferences.TypeReference(typeof(SlugMother)),
		new TypeReferences.TypeReference(typeof(Slug)),
		new TypeReferences.TypeReference(typeof(Leshy)),
		new TypeReferences.TypeReference(typeof(Drowner)),
		new TypeReferences.TypeReference(typeof(Bear))
	};
	
	/// <summary>
	/// Knight is the only player type.
	/// </summary>
	public static readonly TypeReferences.TypeReference[] PlayerTypes = new TypeReferences.TypeReference[]
	{
		new TypeReferences.TypeReference(typeof(Knight))
	};
}
