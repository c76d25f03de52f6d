/*
 * Save form of an exploration: the character and data are stored by id, with 0 when absent, and
 * the item dictionary is split into id and amount lists.
 */
using System.Linq;
using System.Collections.Generic;

public class ExploreController_s{

	public int chaId;
	public ExploreController.ExploreState state;
	public int schedule;
	public int dataId;
	public List<int> itemsIds = new List<int>();
	public List<int> itemsAmount = new List<int>();

	public ExploreController_s(ExploreController ec){
		chaId = ec.cha != null ? ec.cha.id : 0;
		state = ec.state;
		schedule = ec.schedule;
		dataId = ec.data != null ? ec.data.id : 0;
		itemsIds = ec.items.Keys.ToList();
		// This reads the same dictionary as itemsIds, so both lists line up by index.
		itemsAmount = ec.items.Values.Select (i => i.amount).ToList();
	}
}
