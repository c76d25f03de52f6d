/*
 * Enemy form of Fairy. It loads its prefab from a path built from its id and reports either melee
 * or ranged as its attack type. ShowEnemy fades it by writing an alpha value into every material
 * on its outline renderers.
 */
using UnityEngine;

public class Enemy : Fairy
{
    BaseActionController.ActionType atkType;
    public Enemy(int id) : base(id)
    {

    }

    /// <summary>
    /// 0 近程，1 远程
    /// </summary>
    /// <param name="type"></param>
    public void SetAtkType(int type)
    {
        // Any value other than 0 counts as ranged. Before this is called, atkType holds
        // default(ActionType).
        if (type == 0)
        {
            this.atkType = BaseActionController.ActionType.attack;
        }
        else
        {
            this.atkType = BaseActionController.ActionType.attack_yuancheng;
        }
    }

    protected override void initPrefab()
    {
        GameObject enemyObj = ResourcesManager.LoadGameObject(prefabPath());
        this.fairyActionController = enemyObj.GetComponent<FairyActionController>();
        // Here SetFaily runs before initOutline, the reverse of the base order, and the object is
        // neither reparented nor scaled.
        this.fairyActionController.SetFaily(this);
        enemyObj.SetActive(true);
        initOutline();
    }

    public override string prefabPath()
    {
        // Id 7 gives "Prefab/ChaEnemy/NO_007".
        return "Prefab/ChaEnemy/NO_" + string.Format("{0:000}", id);
    }

    public void ShowEnemy(float f)
    {
        var renderers = this.fairyActionController.outlineController.outlineRenderer;
        foreach (var renderer in renderers)
        {
            // Renderer.materials returns this renderer's own material instances, so the alpha
            // change stays on this enemy.
            var materials = renderer.materials;
            foreach (var material in materials)
            {
                material.SetFloat("_Alpha", f);
            }
        }
    }

    public override BaseActionController.ActionType attackType()
    {
        return atkType;
    }
}
