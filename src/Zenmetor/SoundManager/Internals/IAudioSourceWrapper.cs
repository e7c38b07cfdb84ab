/*
 * Declares IAudioSourceWrapper, an empty interface implemented by AudioSourceWrapper.
 */
namespace Zenmetor.SoundManager.Internals {
    public interface IAudioSourceWrapper {
    }
}
