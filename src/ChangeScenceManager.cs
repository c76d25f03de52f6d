/*
 * Plays a startup splash sequence, unless a permission dialog must be shown first: it fades a
 * background and two icons in and out in turn, then loads the scene at build index 1. StartRunIcon
 * is the public entry to the sequence and ignores its string argument.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
public class ChangeScenceManager : MonoBehaviour {

    [SerializeField]
    UI2DSprite icon1;
    [SerializeField]
    UI2DSprite icon2;
    [SerializeField]
    UI2DSprite backIcon1;
    [SerializeField]
    UI2DSprite fcm;

    [SerializeField]
    private float ShowTime = 1.0f;
    [SerializeField]
    private float duration = 0.7f;


    // Use this for initialization
    void Start()
    {
        if(!PermissionManager.isShowPermission())
        {
            StartRunIcon(string.Empty);
        }
        else
        {
            PermissionManager.ShowPermissionDialog();
        }
    }
    /// <summary>
    /// RunIconの開始処理を行う
    /// </summary>
    public void StartRunIcon(string str)
    {
        StartCoroutine(RunIcon());
    }
    /// <summary>
    /// Each step is yielded, so steps run strictly in order: both icons share one background, which
    /// fades out only with the second icon.
    /// </summary>
    IEnumerator RunIcon()
    {
        yield return FadeIn(backIcon1);
        yield return FadeIn(icon1);
        yield return new WaitForSeconds(duration);
        yield return FadeOut(icon1);
        yield return new WaitForSeconds(ShowTime);
        yield return FadeIn(icon2);
        yield return new WaitForSeconds(duration);
        yield return FadeOut(icon2, backIcon1);
        yield return new WaitForSeconds(ShowTime);
        SceneManager.LoadScene(1);
    }

    IEnumerator FadeIn(UI2DSprite icon)
    {
        Color c = icon.color;

        // At 2 alpha per second, a sprite starting at alpha 0 becomes opaque in about 0.5 s.
        while (c.a < 1)
        {
            c.a += Time.deltaTime *  2.0f;
            yield return null;
            icon.color = c;
        }
    }

    IEnumerator FadeOut(UI2DSprite icon)
    {
        Color c = icon.color;

        while (c.a > 0)
        {
            // At 1.5 alpha per second, fading from alpha 1 takes about 0.67 s.
            c.a -= Time.deltaTime * 1.5f;
            yield return null;
            icon.color = c;
        }
    }

    IEnumerator FadeOut(UI2DSprite icon, UI2DSprite bg)
    {
        Color c = icon.color;
        Color bgc = bg.color;
        while (c.a > 0)
        {
            c.a -= Time.deltaTime * 1.5f;
            // The background copies the icon's alpha each frame, so it follows the icon's fade
            // from the icon's current value.
            bgc.a = c.a;
            yield return null;
            icon.color = c;
            bg.color = bgc;
        }
    }
    // Update is called once per frame
    void Update()
    {

    }
}
