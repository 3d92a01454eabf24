/// <summary>
/// Names the pathing categories, numbered 0 to 4 in declaration order.
/// </summary>
public enum PathingType
{
	ground,
	flyer,
	grasshopper,
	dynamicGround,
	puddle
}
