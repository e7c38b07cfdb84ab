/*
 * Internal audio contracts: a disposable source provider, a ducking effect with a ratio-changed
 * event, add/remove handler events, fadable values with an optional change callback, and an update
 * pump exposing update and level-loaded events plus real game time.
 */
using System;

namespace Zenmetor.SoundManager.Internals {
    public interface IAudioSourceProvider : IDisposable {
        IAudioSourceWrapper GetSource(IAudioSourceOwner owner);
    }

    public interface IDuckingVolumeEffect {
        event Action OnVolumeEffectRatioChanged;
        float volumeEffectRatio { get; }
        void AddSender(AudioSourceWrapper sourse);
    }

    public interface IEvent {
        void AddHandler(Action handler);
        void RemoveHandler(Action handler);
    }

    public interface IFadeValue {
        float value { get; }
        void Fade(float value, float timeInSecond);
        void Fade(float value, float timeInSecond, Action<float> onChangedValue);
    }

    public interface IUpdatePump {
        IEvent updateEvent { get; }
        IEvent levelLoadedEvent { get; }
        float realGameTime { get; }
    }
}
