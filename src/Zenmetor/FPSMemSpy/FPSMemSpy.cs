using System;
using UnityEngine;

namespace Zenmetor.FPSMemSpy;

/// <summary>
/// The developers' frame rate and memory probe: once started it labels what it reports with the
/// scene name it is given, and writes its events to the log.
/// </summary>
public class FPSMemSpy : IFPSMemSpy
{
	private static FPSMemSpy _instance;

	private Func<string> _sceneName;

	public static FPSMemSpy Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new FPSMemSpy();
			}
			return _instance;
		}
	}

	public bool active
	{
		get { return _sceneName != null; }
	}

	public void Start(Func<string> sceneName)
	{
		_sceneName = sceneName;
	}

	public void Stop()
	{
		_sceneName = null;
	}

	public void SendEventFloat(string name, string s1, string s2, string s3, float value)
	{
		SendEvent(name, s1, s2, s3, value.ToString());
	}

	public void SendEventString(string name, string s1, string s2, string s3, string value)
	{
		SendEvent(name, s1, s2, s3, value);
	}

	private void SendEvent(string name, string s1, string s2, string s3, string value)
	{
		if (active)
		{
			Debug.Log(string.Format("FPSMemSpy {0} [{1}] {2}/{3}/{4}: {5}", name, _sceneName(), s1, s2, s3, value));
		}
	}
}
