using CSRedis;
using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.Threading;

namespace Tests
{
    /// <summary>
    /// The real Redis the programs use, reached through the tests' own App.config.
    /// </summary>
    public static class Redis
    {
        public static CSRedisClient Client(int database)
        {
            return new CSRedisClient(ConfigurationManager.AppSettings["redis_connection"] + ",defaultDatabase=" + database);
        }

        /// <summary>
        /// Subscribes to the channel, runs publish once the subscription is live, and returns the
        /// first message that arrives, or null after five seconds.
        /// </summary>
        public static string FirstMessage(string channel, Action publish)
        {
            var client = Client(0);
            var messages = new BlockingCollection<string>();
            using (client.Subscribe((channel, e => messages.Add(e.Body))))
            {
                for (int i = 0; i < 250 && client.PubSubNumSub(channel)[channel] == 0; i++)
                    Thread.Sleep(20);
                publish();
                return messages.TryTake(out var message, 5000) ? message : null;
            }
        }
    }
}
