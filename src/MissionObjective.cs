/// <summary>
/// One objective of a Mission; it holds only whether it is optional.
/// </summary>
public class MissionObjective
{
	public bool objectiveOptional;
}
