/*
 * Wraps CSRedis for the rest of the program. Each call names a Redis database number and goes
 * through one client per database, created on first use and kept in a shared dictionary for the
 * life of the process. Plain key reads and writes can target any database, while the hash-field
 * check and publishing always use database 0. The connection string is read once from app
 * settings.
 */
using CSRedis;
using System.Collections.Generic;
using System.Configuration;

namespace Common
{
    /// <summary>
    /// Redis 缓存；partition 是数据库号，每个用到的库在第一次使用时建一个客户端
    /// </summary>
    public static class CSRedisCacheHelper
    {
        private static readonly string ConnectionString = ConfigurationManager.AppSettings["redis_connection"];

        private static readonly Dictionary<int, CSRedisClient> Clients = new Dictionary<int, CSRedisClient>();

        private static CSRedisClient Client(int partition)
        {
            // The lock stops two threads from building separate clients for the same database at
            // the same time.
            lock (Clients)
            {
                if (!Clients.TryGetValue(partition, out var client))
                {
                    client = new CSRedisClient(ConnectionString + ",defaultDatabase=" + partition);
                    Clients[partition] = client;
                }
                return client;
            }
        }

        /// <summary>
        /// 库 0 中 key 的哈希是否有 field
        /// </summary>
        public static bool Contains(string key, string field)
        {
            return Client(0).HExists(key, field);
        }

        public static void Set_Partition<T>(string key, T value, int partition)
        {
            Client(partition).Set(key, value);
        }

        /// <summary>
        /// key 不存在时返回 default(T)
        /// </summary>
        public static T Get_Partition<T>(string key, int partition)
        {
            return Client(partition).Get<T>(key);
        }

        /// <summary>
        /// time 是有效期，单位分钟
        /// </summary>
        public static void Set_PartitionWithTime<T>(string key, T value, int time, int partition)
        {
            // Minutes become seconds, so a time of 5 gives an expiry of 300.
            Client(partition).Set(key, value, time * 60);
        }

        public static void Publish(string channel, string message)
        {
            Client(0).Publish(channel, message);
        }
    }
}
