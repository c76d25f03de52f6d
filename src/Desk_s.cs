/*
 * Snapshot of a desk's state for saving, with the desk's map point reduced to its id.
 */
using UnityEngine;

public class Desk_s  {

	public int createAim;
	public int globalId;
	public Desk.DeskState state;
	public int schedule;
	public bool isShabby;
	public int mapPointId;
	public int continuousWork;
	public int equReward;

	public int deskId;
	public Desk_s(Desk desk){
		deskId = desk.deskId;
		createAim = desk.createAim;
		globalId = desk.globalId;
		state = desk.state;
		schedule = desk.schedule;
		isShabby = desk.isShabby;
		// A desk without a map point stores 0 here.
		mapPointId = desk.mapPoint != null ? desk.mapPoint.mapPointId : 0 ;
		continuousWork = desk.continuousWork;
		equReward = desk.equReward;
	}
}
