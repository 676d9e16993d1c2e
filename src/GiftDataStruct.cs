/*
 * Exposes a gift's top, bottom and animation objects as public fields and has no behaviour of its
 * own.
 */
using UnityEngine;

public class GiftDataStruct : MonoBehaviour
{

    public GameObject top;
    public GameObject bottom;
    public GameObject animation;
    
	// Use this for initialization
	void Start ()
    {
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
