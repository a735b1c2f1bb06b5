/*
 * Holds one instant as whole seconds since the Unix epoch and as the matching UTC DateTime; JsonFx
 * writes it as the bare seconds value and reads it back through the int constructor.
 */
using System;
using JsonFx.Json;

namespace ClientSDK.Utils {
    public class UnixTimestamp {
		
		[JsonConstructor]
		public UnixTimestamp(int epochSeconds)
		{
			this.EpochSeconds = epochSeconds;
			this.DateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(epochSeconds);
		}

		public UnixTimestamp(DateTime timestamp) : this(UnixTimestamp.GetEpochSeconds(timestamp))
		{
		}

        public UnixTimestamp() : this(DateTime.UtcNow)
        {
        }

        [JsonValue]
        public int EpochSeconds { get; private set; }
		
		public DateTime DateTime { get; private set; }

        public static int GetEpochSeconds(DateTime d) {
            // The int cast truncates toward zero, so 1.9 s after the epoch gives 1 and 0.5 s
            // before it gives 0.
            return (int) (d - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        public static int Now {
            get {
                return GetEpochSeconds(DateTime.UtcNow);
            }
        }
    }
}
