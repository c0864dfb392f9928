/*
 * Holds a child object whose active state KillScript checks before counting a kill.
 */
using UnityEngine;

//======================================================================
//  whale-KillScript调用
//======================================================================
public class ManScript : MonoBehaviour {

	public GameObject man;
	// Use this for initialization
	void Start () {
	}
	

}
