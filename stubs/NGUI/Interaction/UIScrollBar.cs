// Stands in for NGUI (UIScrollBar): see README.md.

/// <summary>
/// The bar beside a scroll view whose value is the part of the content shown (0 at the start).
/// </summary>
public class UIScrollBar : UISlider
{
}
