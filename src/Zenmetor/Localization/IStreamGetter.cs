/*
 * Returns a Stream for a named resource.
 */
using System.IO;

namespace Zenmetor.Localization;

public interface IStreamGetter
{
	Stream GetStream(string name);
}
