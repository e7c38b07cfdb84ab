/*
 * Sandbox is 0 and Production 1, so the default is Sandbox.
 */
namespace com.adjust.sdk {
    public enum AdjustEnvironment {
        Sandbox = 0,
        Production = 1
    }
}
