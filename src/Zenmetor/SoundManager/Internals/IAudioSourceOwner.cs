/*
 * Declares IAudioSourceOwner, an interface with no members to implement.
 */
namespace Zenmetor.SoundManager.Internals {
    public interface IAudioSourceOwner {
    }
}
