/*
 * Declares an empty Domain class with no fields or methods.
 */
namespace Domain {
    public class KongTiaoTimer {
    }
}
