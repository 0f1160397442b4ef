using System;

namespace Extensions
{
    /// <summary>
    /// A negative int gives a negative TimeSpan.
    /// </summary>
    public static class TimeExtensions
    {
        /// <summary>A number of seconds as a TimeSpan: <c>1.Seconds()</c>.</summary>
        public static TimeSpan Seconds(this int seconds) => TimeSpan.FromSeconds(seconds);
    }
}
