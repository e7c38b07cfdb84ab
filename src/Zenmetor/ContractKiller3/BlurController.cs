/*
 * Eases the shared blur effect toward a spread requested by MessageToggleBlur and switches itself
 * off once it gets there. Start finds the blur settings in the PostProcessController's shared
 * configuration and subscribes to the message. OnToggleBlur sets the target and enables both the
 * settings and this component, and Update moves the spread until it is within 0.01, also disabling
 * the blur settings when the target is zero.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class BlurController : MonoBehaviour, Message.ISubscriber, MessageToggleBlur.ISubscriber
    {
        PostProcessController _manager;
        BlurPostEffectSettings _blurSettings;
        float _blurSpread;

        public void OnToggleBlur(float spread)
        {
            if (_blurSettings == null)
            {
                return;
            }
            _blurSpread = spread;
            _blurSettings.enabled = true;
            enabled = true;
        }

        void Start()
        {
            _manager = GetComponent<PostProcessController>();
            _blurSettings = (_manager.SharedConfiguration.GetSettings(typeof(BlurPostEffect)) as BlurPostEffectSettings);
            GameMessenger.Get<MessageToggleBlur>().Subscribe(this);
        }

        void Update()
        {
            // Moves at 10 units per RealTime second, e.g. going from 0 to 2 takes 0.2 s.
            _blurSettings.blurSpread = Mathf.MoveTowards(_blurSettings.blurSpread, _blurSpread, RealTime.deltaTime * 10.0f);
            if (Mathf.Abs(_blurSettings.blurSpread - _blurSpread) < 0.01f)
            {
                if (_blurSpread == 0.0f)
                {
                    _blurSettings.enabled = false;
                }
                enabled = false;
            }
        }

        void OnDestroy()
        {
            GameMessenger.Get<MessageToggleBlur>().Unsubscribe(this);
        }
    }
}
