// AnimationSystem uses the names (ToString) as Animator state names
public enum AnimStates
{
	idle,
	Day,
	ReadyGlow,
	breaking,
	breakingReverse,
	cleanup,
	defeat,
	victory,
	victoryScreenFadeIdle
}
