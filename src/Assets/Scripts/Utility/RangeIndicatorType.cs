/// <summary>
/// Shapes a range indicator takes: a circle or a box.
/// </summary>
public enum RangeIndicatorType
{
	circle,
	box
}
