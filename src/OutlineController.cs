/*
 * Init stores the fairy and rebuilds the outline renderer list around that fairy's model renderer
 * alone. It also marks the object as a CHARACTER.
 */
using UnityEngine;
using System.Collections.Generic;

public class OutlineController : MonoBehaviour
{
    private bool isShowingOutline = false;
    public List<Renderer> outlineRenderer;

    public ObjType objType;

    public enum ObjType
    {
        NONE,
        TOOL,
        CHARACTER
    }

    string characterDefaultShaderName = "Unlit/Texture";
    string characterShaderName = "F/Custom/Outline";
    string toolShaderName = "F/Outline";
    float defaultOutlineWidth = 0.0015f;

    public Fairy fairy;

    public void Init(Fairy fairy)
    {
        this.fairy = fairy;
        outlineRenderer = new List<Renderer>();

        // The object needs a child "Model" containing a child named by fairy.FairyNumber(), or
        // this lookup fails.
        Transform model = this.gameObject.transform.Find("Model").Find(fairy.FairyNumber());
        outlineRenderer.Add(model.GetComponent<Renderer>());
        objType = ObjType.CHARACTER;
    }
}
