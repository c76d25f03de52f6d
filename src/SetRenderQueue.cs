using UnityEngine;

//To change the draw order how the object is drawn on the screen。
public class SetRenderQueue : MonoBehaviour {
    //public properties to be initialized as specefic value
    public int renderQueue = 1;    
    // Use this for initialization
    void Start ()
    {  
        //Get component type Renderer in children objects  
        Renderer[] rendererComponents = GetComponentsInChildren<Renderer>();
        
        //foreach loop：to set the material with the specified renderer queue
        foreach (Renderer component in rendererComponents) {
            // Check if component isn't null
            if(component !=null)
             component.sharedMaterial.renderQueue = renderQueue;
         }
     }
 }
