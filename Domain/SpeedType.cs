/*
 * Four speed levels from Stop to High, where Stop is zero and so the default value.
 */
namespace Domain {
    public enum SpeedType {
        Stop,
        Low,
        Medium,
        High
    }
}
