/*
 * Chooses between RoomTemp and SettingTemp, where RoomTemp is zero and so the default value.
 */
namespace Domain {
    public enum TempType {
        RoomTemp,
        SettingTemp
    }
}
