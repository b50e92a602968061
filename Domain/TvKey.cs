/*
 * Remote-control keys with explicit numeric values from 1 to 15.
 */
namespace Domain {
    public enum TvKey {
        /// <summary>
        /// Values start at 1, so a default TvKey of zero matches no named key.
        /// </summary>
        Mute = 1,
        Power = 2,
        VoiceInc = 3,
        VoiceDec = 4,
        ChannelInc = 5,
        ChannelDec = 6,
        Up = 7,
        Down = 8,
        Left = 9,
        Right = 10,
        Ok = 11,
        Home = 12,
        Menu = 13,
        Source = 14,
        Replay = 15
    }
}
