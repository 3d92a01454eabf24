// the cake a crab apple carries: CrabApple sets the Animator float cakeSliceType to its value
public enum AnimCrabCakeTypes
{
	/// <summary>
	/// The only member, numeric value 0. The Animator float gets this number.
	/// </summary>
	strawberry
}
