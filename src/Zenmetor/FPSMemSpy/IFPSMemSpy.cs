/*
 * Monitor started with a Func that supplies the scene name and stopped with Stop; it sends named
 * events with three string tags and either a float or a string value.
 */
using System;

namespace Zenmetor.FPSMemSpy;

public interface IFPSMemSpy
{
	bool active { get; }

	void Start(Func<string> sceneName);

	void Stop();

	void SendEventFloat(string name, string s1, string s2, string s3, float value);

	void SendEventString(string name, string s1, string s2, string s3, string value);
}
