/*
 * Captures Unity log messages from any thread and turns them into a running text log on the main
 * thread. The threaded log callback only enqueues records under a lock. Each Update swaps the two
 * queues and drains the filled one through ProcessLog. ProcessLog appends formatted entries to
 * DebugText. The first exception it sees also goes out as a "Crash" game error through
 * EventManager, and after that every later log is ignored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using TelraRix;
using UnityEngine;


namespace SOLLALIO.Common
{
    public class ErrorReporter : MonoBehaviour
    {
        /// <summary>
        /// True only after an active instance has processed an exception log; false while no
        /// instance has ever been enabled.
        /// </summary>
        public static bool ExceptionHapped => instance != null && instance.exceptionHappens;

        /// <summary>
        /// Length cap in characters for debugText; once exceeded, the first MaxLogSize characters
        /// are cut, so a length of 655400 leaves the last 40.
        /// </summary>
        const int MaxLogSize = 655360;

        static ErrorReporter instance = null;


        [SerializeField]
        bool logEnabled = true;

        /// <summary>
        /// Arguments are log type, seconds since startup, local time, message and stack trace, each
        /// entry preceded by a dashed separator line.
        /// </summary>
        static readonly string CrashFormat = "------------------------------------------------------------------------------\r\n{0} {1}[ {2} ]\r\n{3}\r\n{4}";

        string deviceModel = string.Empty;

        readonly StringBuilder debugText = new StringBuilder();
        readonly StringBuilder debugTextBuffer = new StringBuilder();
        /// <summary>
        /// When false, ProcessLog still trims the log but appends nothing.
        /// </summary>
        bool pusherReady = true;
        bool reportPushed;
        bool exceptionHappens;

        /// <summary>
        /// Double buffer: logging threads fill pooledRecords under its lock while Update drains
        /// frameRecords without holding the lock.
        /// </summary>
        Queue<LogRecord> frameRecords = new Queue<LogRecord>(128);
        Queue<LogRecord> pooledRecords = new Queue<LogRecord>(128);

        public StringBuilder DebugText => debugText;

        void Start()
        {
            Debug.Log("Enabling remote logging");
            deviceModel = SystemInfo.deviceModel;
            pusherReady = true;
            debugText.Append(deviceModel + "\r\n");
        }

        /// <summary>
        /// Publishes this component as the static instance read by ExceptionHapped before
        /// subscribing to the threaded log event.
        /// </summary>
        void OnEnable()
        {
            instance = this;
            Application.logMessageReceivedThreaded += OnLogMessageReceivedThreaded;
        }

        void OnDisable()
        {
            Application.logMessageReceivedThreaded -= OnLogMessageReceivedThreaded;
        }

        /// <summary>
        /// May run on any thread, so it only enqueues under the lock and leaves all formatting and
        /// sending to Update.
        /// </summary>
        void OnLogMessageReceivedThreaded(string condition, string stacktrace, LogType type)
        {
            lock (pooledRecords)
            {
                pooledRecords.Enqueue(new LogRecord {Condition = condition, Stacktrace = stacktrace, Type = type});
            }
        }


        /// <summary>
        /// The swap hands logging threads the queue that the previous Update emptied, so records
        /// are drained here while new ones keep arriving in the other queue.
        /// </summary>
        public void Update()
        {
            lock (pooledRecords)
            {
                Queue<LogRecord> temp = pooledRecords;
                Queue<LogRecord> swap = frameRecords;
                frameRecords = temp;
                pooledRecords = swap;
            }

            while (frameRecords.Count > 0)
            {
                LogRecord record = frameRecords.Dequeue();
                ProcessLog(record.Condition, record.Stacktrace, record.Type);
            }
        }

        void ProcessLog(string condition, string stacktrace, LogType type)
        {
            if (reportPushed || !logEnabled || exceptionHappens)
            {
                return;
            }

            // Trimming runs before the pusherReady check, so the size cap holds even while
            // appending is paused.
            if (debugText.Length > MaxLogSize)
            {
                debugText.Remove(0, MaxLogSize);
            }

            if (!pusherReady)
            {
                return;
            }

            // exceptionHappens is set before the send, and the guard at the top then rejects all
            // later logs, so each instance reports at most one crash.
            if (type == LogType.Exception)
            {
                exceptionHappens = true;
                string exceptionString = string.Format("{0} [{1}] [{2}] [{3}] {4}", type,
                    Time.realtimeSinceStartup.ToString(CultureInfo.InvariantCulture),
                    DateTime.Now.ToString(CultureInfo.InvariantCulture), condition, stacktrace);
                EventManager.SendGameError("Crash", exceptionString);
            }

            // The exception entry itself is still appended after the flag is set.
            debugText.Append(debugTextBuffer);
            debugText.AppendFormat(CrashFormat, type.ToString(),
                Time.realtimeSinceStartup.ToString(CultureInfo.InvariantCulture),
                DateTime.Now.ToString(CultureInfo.InvariantCulture), condition, stacktrace);
        }


        /// <summary>
        /// Copies of the threaded callback's arguments, held until the main thread processes them.
        /// </summary>
        struct LogRecord
        {
            public string Condition;
            public string Stacktrace;
            public LogType Type;
        }
    }
}
