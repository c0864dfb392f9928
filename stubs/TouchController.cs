// Stand-in for the touch-stick package's TouchController: the stick's position, which the host sets.
using UnityEngine;

public class TouchController : MonoBehaviour {
	public float horizontal, vertical;

	public float GetAxis(string axisName) {
		return axisName == "Horizontal" ? horizontal : vertical;
	}
}
