/*
 * Renders one talking bubble whose background grows with the label height, with an optional image
 * button below it. That button opens ShowClueView with the note's image ID.
 */
using System.Collections;
using UnityEngine;

public class NoteTalking : MonoBehaviour
{
    [SerializeField] private UISprite myBg;
    [SerializeField] private UILabel myTxt;
    [SerializeField] private GameObject myOpenImageBtn;

    private NoteTalkingData data;
    private float _height;
    private bool isLeft;

    public float height { get { return _height; } }
    public void SetData(NoteTalkingData data,bool isLeft)
    {
        this.data = data;
        this.isLeft = isLeft;
        myTxt.text = data.text;
        // A label height of 40 gives a background height of 76, which is also the starting
        // _height.
        myBg.height = 38 + myTxt.height - 2;
        _height = myBg.height;

        if (data.hasImage)
        {
            // The button sits at the bubble's bottom edge, 30 units toward the speaker's side, and
            // adds 20 to the reported height.
            myOpenImageBtn.transform.localPosition = new Vector3(isLeft?-30:30, -_height, 0);
            myOpenImageBtn.SetActive(true);
            _height += 20;
        }
        else
        {
            myOpenImageBtn.SetActive(false);
        }

        UIView.RefreshLanguage(gameObject);
    }

    public void OpenImageBtnClick()
    {
        IDictionary iDic = new System.Collections.Generic.Dictionary<string, object>();
        iDic.Add("Texture_Id", "NO_" + data.imageID);
        iDic.Add("OpenNoteBook", true);
        iDic.Add("ShowMask", true);
        UIController.instance.Show<ShowClueView>(new object[] { iDic });
    }
}
