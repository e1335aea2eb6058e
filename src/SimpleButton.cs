/*
 * A MonoBehaviour whose Start, Update and OnClick are all empty.
 */
using UnityEngine;

public class SimpleButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void OnClick()
    {

    }

}
