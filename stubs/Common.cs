// Stand-in for the web runtime's context, logging and common helpers
// (VALRELIO.Runtime.Common.*): only the members that the actions call.
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;

namespace VALRELIO.Runtime.Common
{
    public static class EnumExtensions
    {
        public static int ConvertToInt(this Enum value)
        {
            return Convert.ToInt32(value);
        }
    }

    /// <summary>
    /// Reads stubs.json (VALRELIO_STUBS, else beside the binaries) at each call.
    /// </summary>
    internal static class StubSettings
    {
        internal static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            Converters = { new JsonStringEnumConverter() }
        };

        internal static T Read<T>(string part)
        {
            string path = Environment.GetEnvironmentVariable("VALRELIO_STUBS");
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(AppContext.BaseDirectory, "stubs.json");
            }
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
            {
                JsonElement element;
                if (!doc.RootElement.TryGetProperty(part, out element) || element.ValueKind == JsonValueKind.Null)
                {
                    return default(T);
                }
                return element.Deserialize<T>(Options);
            }
        }
    }
}

namespace VALRELIO.Runtime.Common.Context
{
    public interface ISessionContextAdapter
    {
        string GetSessionKey();
        SessionContext GetSessionContext();
    }

    public class SessionContext
    {
        public SessionContext(string userId, int lcid, string sessionKey)
        {
            UserID = userId;
            UserName = userId;
        }

        public string UserID { get; private set; }
        /// <summary>
        /// The runtime has no user directory here: the name is the user id.
        /// </summary>
        public string UserName { get; private set; }
    }

    public class RequestContext
    {
        public string BizComponentName { get; set; }
    }

    public static class DataContextManager
    {
        private static readonly AsyncLocal<ISessionContextAdapter> adapter = new AsyncLocal<ISessionContextAdapter>();
        private static readonly AsyncLocal<RequestContext> request = new AsyncLocal<RequestContext>();

        /// <summary>
        /// 当前调用的会话适配器，随异步流传递
        /// </summary>
        public static ISessionContextAdapter SessionContextAdapter
        {
            get { return adapter.Value; }
            set { adapter.Value = value; request.Value = new RequestContext(); }
        }

        public static SessionContext SessionContext
        {
            get { return adapter.Value == null ? null : adapter.Value.GetSessionContext(); }
        }

        public static RequestContext RequestContext
        {
            get { return request.Value ?? (request.Value = new RequestContext()); }
        }
    }
}

namespace VALRELIO.Runtime.Common.Logging
{
    public enum LogLevel
    {
        Debug,
        INFO
    }

    public interface IGTPLog
    {
        void WriteTraceLog(LogLevel level, string message);
    }

    public static class VALRELIOLogManager
    {
        public static IGTPLog GetLogger<T>()
        {
            return new ConsoleLog { Name = typeof(T).Name };
        }

        private class ConsoleLog : IGTPLog
        {
            public string Name { get; set; }

            public void WriteTraceLog(LogLevel level, string message)
            {
                Console.WriteLine("{0:O} {1} {2}: {3}", DateTime.Now, level, Name, message);
            }
        }
    }
}
