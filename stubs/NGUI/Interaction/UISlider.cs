// Stands in for NGUI (UISlider): see README.md.

/// <summary>
/// A progress bar that the player can drag; no drag reaches it here (there is no touch input).
/// </summary>
public class UISlider : UIProgressBar
{
}
