/*
 * A Fairy loaded from an event prefab path keyed by id. Its prefab setup skips reparenting,
 * activation and SetFaily, and its SetPosition moves it without touching nav.
 */
using UnityEngine;

public class WildAnimal : Fairy
{
    public WildAnimal(int id, Vector3 p) : base(id, p)
    {

    }

    protected override void initPrefab()
    {
        GameObject wildAnimalObj = ResourcesManager.LoadGameObject(prefabPath());
        this.fairyActionController = wildAnimalObj.GetComponent<FairyActionController>();
        AddDirection();

        initOutline();
    }

    public override string FairyNumber()
    {
        // Id 3 gives "SO_WildAnimal_3", with no zero padding, unlike the base format.
        return "SO_WildAnimal_" + id;
    }

    public override void SetPosition(Vector3 v3)
    {
        fairyActionController.transform.position = v3;
    }

    public override string prefabPath()
    {
        return "Prefab/EventPrefab/SO_WildAnimal_" + id;
    }
}
