using System;

namespace Services
{
	/// <summary>
	/// Opens the free items offer (a video for a free spin) and calls onClosed when it is closed;
	/// with no ad network served to this build it closes at once.
	/// </summary>
	public class FreeItems : Service
	{
		public void Open(Action onClosed)
		{
			if (onClosed != null)
			{
				onClosed();
			}
		}
	}
}
