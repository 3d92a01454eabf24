// posted as int ("difficulty"); none is not posted
public enum PostLevelSurveyDifficulty
{
	none,
	tooEasy,
	justRight,
	tooHard
}
