// AnimationSystem uses the names (ToString) as Animator parameter names
public enum AnimParams
{
	bites,
	cakeSliceType,
	damaged,
	dead,
	direction,
	down,
	drink,
	hasCake,
	left,
	noticeMe,
	reachedCake,
	readyGlow,
	right,
	scared,
	sliceGlow,
	transitionToDay,
	transitionToNight,
	up,
	useB,
	walk,
	wiggle,
	worm_dive_speed,
	worm_rise_speed,
	worm_taunt_speed
}
