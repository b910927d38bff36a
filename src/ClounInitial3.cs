/*
 * Gives its own 2D rigidbody one leftward push of 45 at start.
 */
using UnityEngine;

public class ClounInitial3 : MonoBehaviour {

	void Start () {
		rigidbody2D.AddForce(-Vector2.right * 45);	
	}

	void Update () {	
	}
}
