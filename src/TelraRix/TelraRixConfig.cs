/*
 * Holds the analytics receiver address, project identifier and key as read-only properties on one
 * shared static instance, all set in the constructor.
 */
namespace TelraRix
{
    public class TelraRixConfig
    {
        public static readonly TelraRixConfig Instance = new TelraRixConfig();

        public string Key { get; }

        public string Project { get; }

        public string Address { get; }
        
        public TelraRixConfig()
        {
            Address = "https://analytics-receiver.example/"; 
            Project = "YOUR_PROJECT_ID";
            Key = "YOUR_API_KEY";
        }
    }
}
