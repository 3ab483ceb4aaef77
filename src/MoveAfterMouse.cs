/*
 * Each frame, sets the object's x and y to the mouse position measured from the screen center.
 */
using UnityEngine;

[System.Serializable]
public class MoveAfterMouse : MonoBehaviour {

	// Use this for initialization
	public virtual void Start () {
	
	}

	// Update is called once per frame
	public virtual void Update () {

	    var mousePos = Input.mousePosition;

	    // On an 800-wide screen, mouse x 500 gives 500 - 400 - 50 = 50.
	    var coord = mousePos.x - Screen.width / 2 - 50;
	    var pos = this.transform.position;
	    pos.x = coord;
	    this.transform.position = pos;
        coord = mousePos.y - Screen.height / 2;
        pos = this.transform.position;
        pos.y = coord;
        this.transform.position = pos;

    }
}
