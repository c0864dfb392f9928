// Stand-in for NGUI's label and slider: plain values that nothing draws (the host prints them).
using UnityEngine;

public class UILabel : MonoBehaviour {
	public string text;
}

public class UISlider : MonoBehaviour {
	public float value;
}
