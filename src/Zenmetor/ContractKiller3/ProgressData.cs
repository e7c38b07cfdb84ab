/*
 * Progress payloads for LoadingProgressMessage: a step index plus fractional progress within that
 * step. Two subclasses add either a status message or a list of pack names; SimpleLoadingScreen
 * matches indicators against these runtime types.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3 {
	public class ProgressData {
		public ProgressData(int step, float stepProgress) {
			Step = step;
			StepProgress = stepProgress;
		}

		public int Step { get; private set; }
		public float StepProgress { get; private set; }
	}

	public class ProgressData_Message: ProgressData {
		private readonly string _message;

		/// <summary>
		/// Sets stepProgress to 0, so the step is reported as just started.
		/// </summary>
		public ProgressData_Message(int step, string message):this(step, 0, message) {}
		public ProgressData_Message(int step, float stepProgress, string message):base(step, stepProgress) {
			_message = message;
		}

		public string Message {
			get { return _message; }
		}
	}
	
	public class ProgressData_Pack: ProgressData {
		private readonly List<string> _packsToLoad;

		/// <summary>
		/// Pack progress always starts its step at 0, and the caller's list is stored as the same
		/// instance.
		/// </summary>
		public ProgressData_Pack(int step, List<string> packsToLoad) : base(step, 0) {
			_packsToLoad = packsToLoad;
		}

		public List<string> PacksToLoad {
			get { return _packsToLoad; }
		}
	}
}
