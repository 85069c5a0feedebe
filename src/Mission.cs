/// A mission as the main menu lists it; the Globals object holds them all.
public class Mission
{
	public int missionNumber;
	public MissionTypes missionType;
	public MissionObjective[] missionObjectives = new MissionObjective[0];
	public bool isSkirmish;
	public string missionSceneName;
}
