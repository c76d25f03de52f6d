/*
 * On click, moves an NGUI scroll bar so that this item comes into view within a window of
 * countPerLine items. The item is found by its 1-based position in a parent ItemListRegister list.
 */
using UnityEngine;


public class OnClickShow : MonoBehaviour {


    public int countPerLine;

    public ItemListRegister itemList;

    public UIProgressBar scrollBar;

    public int selfIndex;

    public float offectLeft;

    public float offectRight;

    public UIScrollView scrollView;
    void Awake() {
    }



    public int itemCount {
        get {
            return itemList.itemList.Count;
        }
    }

    void Start() {
   
        scrollBar = NGUITools.FindInParents<UIProgressBar>(this.gameObject);
        if (scrollBar.value != 0) {
            scrollBar.value = 0;
        }

        itemList = NGUITools.FindInParents<ItemListRegister>(this.gameObject);
        scrollView = scrollBar.GetComponentInParent<UIScrollView>();
        for (int i = 0; i < itemCount; i++) {
            if (itemList.itemList[i] == this.gameObject) {
                // Stored 1-based; keeps its Inspector value if the object is not in the list.
                selfIndex = i+1;
            }
        }


    }

    public void OnClickItem() {

        RightNotShow();
        LeftNotShow();
    }

    bool RightNotShow() {
        bool res;
        //  scrollBar.value 0-1
        float baiFenBi = (selfIndex - countPerLine) / ((float)itemCount - countPerLine);
        res = baiFenBi > scrollBar.value;
        if (res) {
            scrollBar.value = baiFenBi;
        }
        return res;
    }

    bool LeftNotShow() {
        bool res;
        //  scrollBar.value 0-1
        float baiFenBi = (selfIndex-1) / ((float)itemCount - countPerLine);
        res = baiFenBi < scrollBar.value;
        if (res) {
            scrollBar.value = baiFenBi;
        }
        return res;
    }



}
