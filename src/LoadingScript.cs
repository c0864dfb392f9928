/*
 * Shows the main ad and then loads the GamePlay scene as soon as this object starts.
 */
using UnityEngine;
using System.Collections;
using GameGlobalInfo;

//======================================================================
//  whale-加载
//======================================================================
public class LoadingScript : MonoBehaviour {
	// Use this for initialization
	IEnumerator Start () {//开启广告
		UIData._Instance.ShowAd("main");
		Application.LoadLevel ("GamePlay");
		yield return 0;
	}
		
}
