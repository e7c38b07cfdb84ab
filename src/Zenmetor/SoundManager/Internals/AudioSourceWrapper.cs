/*
 * Declares AudioSourceWrapper, an empty class implementing IAudioSourceWrapper.
 */
namespace Zenmetor.SoundManager.Internals {
    public class AudioSourceWrapper : IAudioSourceWrapper {
    }
}
