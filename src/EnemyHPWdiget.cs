/*
 * Shows an enemy's head and a circular health bar; SetData stores the enemy, Init sets the head
 * sprite, and Refresh redraws the bar or hides it at zero health.
 */
using UnityEngine;

public class EnemyHPWdiget : MonoBehaviour
{
    public UISprite head;
    public UISprite hp;
    public UISprite hpEffect;

    public Fairy fairy;

    public void SetData(Fairy fairy)
    {
        this.fairy = fairy;
        Init();
    }

    public void Init()
    {
        gameObject.SetActive(true);
        head.spriteName = "WildAnimal_" + fairy.id;
        Refresh();
    }
    public void Refresh()
    {
        if (fairy.hp <= 0)
        {
            gameObject.SetActive(false);
            return;
        }
        // Health is scaled against 200, so at 100 the fill is 0.45 and the effect angle is 18.4
        // degrees.
        hp.fillAmount = fairy.hp / 200f - 0.05f;
        float angle = -161.6f + (1 - fairy.hp / 200f) * 360;
        hpEffect.transform.localRotation = Quaternion.Euler(0, 0, angle);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

}
