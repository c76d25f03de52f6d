/// <summary>
/// Save form of a pending explore event, storing whether it ran and its event data id.
/// </summary>
public class PendingExploreEvent_s  {
	public bool isExecute;
	public int dataId;

	public PendingExploreEvent_s(PendingExploreEvent pee){
		isExecute = pee.isExecute;
		dataId = pee.eventData.id;
	}
}
