/// <summary>
/// Stages of the caterpillar-butterfly enemy: caterpillar, cocoon, butterfly.
/// </summary>
public enum CaterpillarButterflyState
{
	caterpillar,
	cocoon,
	butterfly
}
