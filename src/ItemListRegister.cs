/*
 * Holds the ordered item list that OnClickShow finds in its parents.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemListRegister : MonoBehaviour {

    public List<GameObject> itemList;
}
