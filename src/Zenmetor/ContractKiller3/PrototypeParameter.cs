/*
 * An adjustable float setting with fixed bounds and step, which can also be read as an int or a
 * bool; the copy constructor duplicates all four values.
 */
namespace Zenmetor.ContractKiller3
{
	public class PrototypeParameter
	{
		public readonly float MinValue;
		public readonly float MaxValue;
		public readonly float Step;
		public float Value;
		public PrototypeParameter(float min, float max, float step, float defValue)
		{
			this.MinValue = min;
			this.MaxValue = max;
			this.Step = step;
			this.Value = defValue;
		}
		public PrototypeParameter(PrototypeParameter parameter)
		{
			this.MinValue = parameter.MinValue;
			this.MaxValue = parameter.MaxValue;
			this.Step = parameter.Step;
			this.Value = parameter.Value;
		}
		public void IncreaseValue()
		{
			// Steps first and then clamps; for example, with max 1 and step 0.3, a value of 0.9
			// becomes 1.2 and is then clamped to 1.
			this.Value += this.Step;
			if (this.Value > this.MaxValue)
			{
				this.Value = this.MaxValue;
			}
		}
		public void DecreaseValue()
		{
			this.Value -= this.Step;
			if (this.Value < this.MinValue)
			{
				this.Value = this.MinValue;
			}
		}
		public int IntValue()
		{
			// Truncates toward zero, so BoolValue is true only while Value lies in [1, 2).
			return (int)this.Value;
		}
		public bool BoolValue()
		{
			return this.IntValue() == 1;
		}
	}
}
