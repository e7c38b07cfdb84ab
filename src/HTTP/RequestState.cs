/*
 * Request progress enum; Waiting is 0, so it is the default.
 */
namespace HTTP {
    public enum RequestState {
        Waiting,
        Reading,
        Done
    }
}
