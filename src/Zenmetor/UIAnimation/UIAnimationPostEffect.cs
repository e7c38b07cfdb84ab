using System;
using UnityEngine;
using System.Collections;

#if UNITY_FLASH
using Hashtable=Zenmetor.Compatibility.SafeHashtable;
#endif

// ReSharper disable CheckNamespace

namespace Zenmetor.UIAnimation
{
    public abstract class UIAnimationPostEffect : UIAnimation
    {
		private PostEffectSettings		    _settingCurrent;
		private PostEffectSettings		    _settingBackup;

        private GameObject                  _backup;


        public PostProcessManager     manager { get; set; }

        protected abstract Type GetEffectType();
		
		protected T GetSetting<T>() where T : PostEffectSettings 
		{
			return _settingCurrent as T;
		}
		
		private void Awake()
		{
            manager = GetComponent<PostProcessManager>();
		}
		
        protected override void OnPlay()
        {
			_settingCurrent = manager.CurrentConfiguration.GetSettings(GetEffectType());
		    if (_settingCurrent == null)
		        return;
		    _backup = new GameObject("_PostEffectBackup");
		    _settingBackup = _backup.AddComponent(_settingCurrent.GetType()) as PostEffectSettings;
		    _settingCurrent.Clone(_settingBackup);
		    _settingCurrent.enabled = true;  
        }
		
        protected override void OnStop()
        {
            if (_settingCurrent == null)
                return;
            _settingBackup.Clone(_settingCurrent);
		    Destroy(_backup);
        }
    }
}
