//Where an enemy was along its path some distance ago: the position, which way it was heading and the index of the path point it was heading to
public class PreviousPositionData
{
	public FVector2 position;
	public bool movingForward;
	public int destinationIndex;
}
