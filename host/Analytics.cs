using System;
using System.Reflection;
using TelraRix;

namespace Host
{
    /// <summary>
    /// Where the game's analytics events (TelraRix) go: the receiver on this machine that the environment variable
    /// TELRARIX_ADDRESS names (e.g. http://127.0.0.1:5080/, stubs/TelraRixReceiver). Without it they go nowhere and stay
    /// unsent in the data folder: a run never calls the address that TelraRixConfig names.
    /// </summary>
    public static class Analytics
    {
        public const string Variable = "TELRARIX_ADDRESS";

        /// <summary>A new start of the player: the analytics' static state begins anew (Unity reloads the scripts), so the
        /// unsent events are read again from the data folder, and the config points at the setting's address.</summary>
        public static void Start()
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
            typeof(EventManager).GetField("instance", flags).SetValue(null, null);
            typeof(EventManager).GetNestedType("PersistentData", flags).BaseType.GetField("instance", flags).SetValue(null, null);
            typeof(TelraRixConfig).GetField("<Address>k__BackingField", flags)
                .SetValue(TelraRixConfig.Instance, Environment.GetEnvironmentVariable(Variable) ?? "");
        }
    }
}
