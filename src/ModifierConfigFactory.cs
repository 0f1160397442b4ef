/// <summary>
/// Maps a state id to a ModifierConfig for ten modifier kinds, with one static method per kind.
/// Each method is a switch over the same five ids: Attack, Attack2, Parry, Dash and Dash2. Any
/// other id falls to the default branch and gets a parameterless ModifierConfig, including null or
/// an id in a different letter case. In every method Parry has the largest first argument, Dash and
/// Dash2 match, and the second argument is the same for all five ids. The class keeps no state, so
/// the methods can be called in any order.
/// </summary>
public class ModifierConfigFactory
{
    /// <summary>
    /// The second argument is 2 for every id. The first rises from Dash 2 through Attack 5 and
    /// Attack2 8 to Parry 10.
    /// </summary>
    public static ModifierConfig BleedingConfig(string stateId)
    {
        switch (stateId)
        {
            case "Attack":
                return new ModifierConfig(5, 2);
            case "Attack2":
                return new ModifierConfig(8, 2);
            case "Parry":
                return new ModifierConfig(10, 2);
            case "Dash":
                return new ModifierConfig(2, 2);
            case "Dash2":
                return new ModifierConfig(2, 2);
            // A switch on a string compares exact, case-sensitive text, so an id such as "attack"
            // lands here. A null stateId lands here too.
            default:
                return new ModifierConfig();
        }
    }

    /// <summary>
    /// The second argument is 5 for every id. The first rises from Dash 20 to Parry 70.
    /// </summary>
    public static ModifierConfig SlowdownConfig(string stateId)
    {
        switch (stateId)
        {
            case "Attack":
                return new ModifierConfig(30, 5);
            case "Attack2":
                return new ModifierConfig(50, 5);
            case "Parry":
                return new ModifierConfig(70, 5);
            case "Dash":
                return new ModifierConfig(20, 5);
            case "Dash2":
                return new ModifierConfig(20, 5);
            default:
                return new ModifierConfig();
        }
    }

    /// <summary>
    /// The second argument is 5, as in SlowdownConfig, but the first values are smaller, running
    /// from 10 to 50.
    /// </summary>
    public static ModifierConfig WeakConfig(string stateId)
    {
        switch (stateId)
        {
            case "Attack":
                return new ModifierConfig(20, 5);
            case "Attack2":
                return new ModifierConfig(30, 5);
            case "Parry":
                return new ModifierConfig(50, 5);
            case "Dash":
                return new ModifierConfig(10, 5);
            case "Dash2":
                return new ModifierConfig(10, 5);
            default:
                return new ModifierConfig();
        }
    }

    /// <summary>
    /// Attack, Attack2, Dash and Dash2 all share 5, and only Parry differs with 15. The second
    /// argument is 3 throughout.
    /// </summary>
    public static ModifierConfig DamageConfig(string stateId)
    {
        switch (stateId)
        {
            case "Attack":
                return new ModifierConfig(5, 3);
            case "Attack2":
                return new ModifierConfig(5, 3);
            case "Parry":
                return new ModifierConfig(15, 3);
            case "Dash":
                return new ModifierConfig(5, 3);
            case "Dash2":
                return new ModifierConfig(5, 3);
            default:
                return new ModifierConfig();
        }
    }

    /// <summary>
    /// The second argument is 5. The first runs from Dash 20 through Attack 25 and Attack2 35 to
    /// Parry 50.
    /// </summary>
    public static ModifierConfig CritConfig(string stateId)
    {
        switch (stateId)
        {
            case "Attack":
                return new ModifierConfig(25, 5);
            case "Attack2":
                return new ModifierConfig(35, 5);
            case "Parry":
                return new ModifierConfig(50, 5);
            case "Dash":
                return new ModifierConfig(20, 5);
            case "Dash2":
                return new ModifierConfig(20, 5);
            default:
                return new ModifierConfig();
        }
    }

    /// <summary>
    /// The second argument is 2. The first runs from Dash 6 to Parry 15.
    /// </summary>
    public static ModifierConfig ElectricConfig(string stateId)
    {
        switch (stateId)
        {
            case "Attack":
                return new ModifierConfig(8, 2);
            case "Attack2":
                return new ModifierConfig(12, 2);
            case "Parry":
                return new ModifierConfig(15, 2);
            case "Dash":
                return new ModifierConfig(6, 2);
            case "Dash2":
                return new ModifierConfig(6, 2);
            default:
                return new ModifierConfig();
        }
    }

    /// <summary>
    /// The second argument is 2. Its first values are the smallest in the class, from Dash 1 to
    /// Parry 10.
    /// </summary>
    public static ModifierConfig HealConfig(string stateId)
    {
        switch (stateId)
        {
            case "Attack":
                return new ModifierConfig(2, 2);
            case "Attack2":
                return new ModifierConfig(3, 2);
            case "Parry":
                return new ModifierConfig(10, 2);
            case "Dash":
                return new ModifierConfig(1, 2);
            case "Dash2":
                return new ModifierConfig(1, 2);
            default:
                return new ModifierConfig();
        }
    }

    /// <summary>
    /// This matches ElectricConfig except that Dash and Dash2 use 5 instead of 6.
    /// </summary>
    public static ModifierConfig CurseConfig(string stateId)
    {
        switch (stateId)
        {
            case "Attack":
                return new ModifierConfig(8, 2);
            case "Attack2":
                return new ModifierConfig(12, 2);
            case "Parry":
                return new ModifierConfig(15, 2);
            case "Dash":
                return new ModifierConfig(5, 2);
            case "Dash2":
                return new ModifierConfig(5, 2);
            default:
                return new ModifierConfig();
        }
    }

    /// <summary>
    /// The second argument is 2. The first values match WeakConfig: 10, 20, 30 and 50.
    /// </summary>
    public static ModifierConfig ShieldBreakerConfig(string stateId)
    {
        switch (stateId)
        {
            case "Attack":
                return new ModifierConfig(20, 2);
            case "Attack2":
                return new ModifierConfig(30, 2);
            case "Parry":
                return new ModifierConfig(50, 2);
            case "Dash":
                return new ModifierConfig(10, 2);
            case "Dash2":
                return new ModifierConfig(10, 2);
            default:
                return new ModifierConfig();
        }
    }

    /// <summary>
    /// The second argument is 2. The first runs from Dash 3 to Parry 12.
    /// </summary>
    public static ModifierConfig FireConfig(string stateId)
    {
        switch (stateId)
        {
            case "Attack":
                return new ModifierConfig(5, 2);
            case "Attack2":
                return new ModifierConfig(8, 2);
            case "Parry":
                return new ModifierConfig(12, 2);
            case "Dash":
                return new ModifierConfig(3, 2);
            case "Dash2":
                return new ModifierConfig(3, 2);
            default:
                return new ModifierConfig();
        }
    }
}
