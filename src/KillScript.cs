/*
 * Counts the whale's kills for the current level and decides between win and loss. A trigger hit
 * on a tagged person plays the eat effects, feeds ShowKillScore, and refills the timeSlider it
 * shares with PlayerController. ShowKillScore caps per-kind counters against the GlobalInfo quotas
 * for selLevelNo and writes PlayerController's labels. Once all five counters meet their quotas,
 * the state becomes LevelEnd and Congrat runs a second later. Update drains the slider, and an
 * empty slider while walking starts Failed. Both endings freeze time through FadeInScreen and open
 * their window.
 */
using UnityEngine;
using System.Collections;
using GameGlobalInfo;
using System.Collections.Generic;

//======================================================================
//  whale-游戏墙结算界面
//======================================================================

public class KillScript : MonoBehaviour {
	public PlayerController playerCtl;
	public GameObject uiControlls;
	public TouchController myTouchController;
	/// <summary>
	/// Per-kind kill counters start at zero with each scene load and never exceed that kind's quota
	/// for the level.
	/// </summary>
	private int deadSwimmans=0;
	private int deadBoatmans=0;
	private int deadYachtmans=0;
	private int deadBeachmans=0;
	private int deadHousemans=0;
	public ParticleSystem bloodPaticle;			//吃动物效果
	public ParticleSystem killWaterPaticle;		//水花效果
	public ParticleSystem deckPaticle;			//破船采用水花效果
	public GameObject CongratWin;				//成功窗口
	public GameObject lastCongratWin;			//最后通关成功窗口		
	public GameObject fadePlane;				//关卡失败/成功状态
	public AudioSource whaleAudio,killAudioSrc;
	public UILabel congswimScoreLabel,lastCongswimScoreLabel;	//成功界面上的分数
	public GameObject FailedWin;				//失败窗口
	public UISlider timeSlider;				//进度滑动条
	private int score;
	/// <summary>
	/// Set for one second after each kill by SetKillFlag.
	/// </summary>
	private bool killWhileFlag;				//一次死亡标志

	public AudioClip breakSound,deaManVoice,deaWomanVoice;
	private ManScript manScript;
	
	public GameObject renwupanel;//任务完成面板

	//======================================================================
	//  游戏驱动
	//======================================================================
	void Start () {
		print("当前名字=================="+gameObject.name);
	}
	
	void Update () {
		// Failure waits for the walk animation, so an empty bar during Eat or Jump keeps waiting.
		// Failed sets LevelEnd before its first yield, so this branch starts it only once.
		if(timeSlider.value <= 0 && GameGlobalInfo.GlobalInfo.gameState == GameGlobalInfo.GlobalInfo.enumGameState.Ingame 
			&& playerCtl.playerAnimation.animation.IsPlaying("PlayerWalk"))
			StartCoroutine("Failed");
		else
			timeSlider.value -= Time.deltaTime/GameGlobalInfo.GlobalInfo.currTimes;
	}

	
	
	//======================================================================
	//  玩家&场景碰撞响应
	//======================================================================
	void OnTriggerEnter(Collider col){
		// Hits after the level has ended are ignored, so a kill during the Congrat delay changes
		// nothing.
		if(GameGlobalInfo.GlobalInfo.gameState == GameGlobalInfo.GlobalInfo.enumGameState.LevelEnd)
			return;
		if(col.gameObject.tag == "SwimMan" ||
			col.gameObject.tag == "SwimWoman" ||
			col.gameObject.tag == "BoatMan" ||
				col.gameObject.tag == "BoatWoman" ||
				col.gameObject.tag == "YachtMan" ||
				col.gameObject.tag == "YachtWoman" ||
				col.gameObject.tag == "BeachMan" ||
				col.gameObject.tag == "BeachWoman" ||
				 col.gameObject.tag == "HouseMan"||
				 col.gameObject.tag == "HouseWoman"
			){
			// No kill while the vertical axis is negative, which moves the player backward.
			if(myTouchController.GetAxis("Vertical") < 0) return;
			playerCtl.playerAnimation.Play("Eat"); 
			playerCtl.playerAnimation["Eat"].speed = 2.2f;
			if(col.gameObject.tag == "SwimMan" || col.gameObject.tag == "BoatMan" || 
								col.gameObject.tag == "YachtMan" || col.gameObject.tag == "BeachMan" ||
								col.gameObject.tag == "HouseMan"
				) whaleAudio.PlayOneShot(deaManVoice);
			else whaleAudio.PlayOneShot(deaWomanVoice);
			
			
			// The splash plays only off the ground, and groundFlag is kept by PlayerController's
			// Plane collisions.
			if(!GameGlobalInfo.GlobalInfo.groundFlag) killWaterPaticle.Play();
			bloodPaticle.Play();
			

			StartCoroutine("SetKillFlag");
			
			// This is an assignment inside the condition; Unity's object-to-bool test is true when
			// a ManScript exists. A kill then scores only while its man child is active, and that
			// child is hidden at once.
			if(manScript = col.GetComponent<ManScript>()){
				if(manScript.man.activeSelf) ShowKillScore(col.gameObject.tag);	
				manScript.man.SetActive(false);
			} else {
				ShowKillScore(col.gameObject.tag);	
			}
			
			col.gameObject.SetActive(false);
			
			// Each kill refills part of the bar; with a 0.02 s step, 0.02 times 15 adds 0.3.
			timeSlider.value += Time.deltaTime * GameGlobalInfo.GlobalInfo.timeLimit;

			//game end
			if(deadSwimmans >= GameGlobalInfo.GlobalInfo.swimmanKills[GameGlobalInfo.GlobalInfo.selLevelNo] &&
				deadBoatmans >= GameGlobalInfo.GlobalInfo.boatmanKills[GameGlobalInfo.GlobalInfo.selLevelNo] &&
				deadYachtmans >= GameGlobalInfo.GlobalInfo.yachtmanKills[GameGlobalInfo.GlobalInfo.selLevelNo] &&
				deadBeachmans >= GameGlobalInfo.GlobalInfo.beachmanKills[GameGlobalInfo.GlobalInfo.selLevelNo] &&
				deadHousemans >= GameGlobalInfo.GlobalInfo.housemanKills[GameGlobalInfo.GlobalInfo.selLevelNo]){
				GameGlobalInfo.GlobalInfo.gameState = GameGlobalInfo.GlobalInfo.enumGameState.LevelEnd;
				// Invoke runs on scaled time, so the one-second delay lets the Eat animation play
				// before time is frozen.
				Invoke("Congrat",1.0f);
			}
		}
		else if(col.gameObject.tag == "Building"){
				whaleAudio.PlayOneShot(breakSound);	
			}else if(col.gameObject.tag == "Deck"){
				whaleAudio.PlayOneShot(breakSound);
				deckPaticle.Play();
			// The deck stays visible for 0.4 s so the splash shows before it disappears.
			StartCoroutine(BreakDeck(col.gameObject));
			}
	}

	IEnumerator BreakDeck(GameObject coll){
		yield return new WaitForSeconds(0.4f);
		coll.SetActive(false);
	}

	//======================================================================
	//  窗口淡出
	//======================================================================
	void FadeInScreen(){
		// A timeScale of 0 stops FixedUpdate movement, WaitForSeconds and Invoke timers, and the
		// slider drain in Update.
		Time.timeScale = 0.0f;
		myTouchController.gameObject.SetActive(false);
			uiControlls.SetActive(false);
		// A Lerp from clear to black at 0.7 gives black at 70% alpha over the scene.
		fadePlane.renderer.material.color = Color.Lerp(Color.clear,Color.black,0.7f);	
		whaleAudio.Stop();
	}
	
	//======================================================================
	//  显示击杀积分
	//======================================================================
	void ShowKillScore(string deadTag){	
		// Counters are capped at the quota, so extra kills of a met kind change nothing.
		if(deadTag == "SwimMan" || deadTag == "SwimWoman"){
			if(deadSwimmans < GameGlobalInfo.GlobalInfo.swimmanKills[GameGlobalInfo.GlobalInfo.selLevelNo]){
				deadSwimmans += 1;
			
			// Labels show the quota first and then the count, so the second of three swimmers
			// shows "3 / 2".
			playerCtl.swimmanScore.text = GameGlobalInfo.GlobalInfo.swimmanKills[GameGlobalInfo.GlobalInfo.selLevelNo]+" / "+ deadSwimmans.ToString();
			
			
			//任务完成
			if(deadSwimmans == GameGlobalInfo.GlobalInfo.swimmanKills[GameGlobalInfo.GlobalInfo.selLevelNo] ){
				print("任务完成");
				UIData._Instance.ShowAd("main");
				renwupanel.SetActive(true);
			}
			}
		}else if(deadTag == "BoatMan" || deadTag == "BoatWoman"){
			if(deadBoatmans < GameGlobalInfo.GlobalInfo.boatmanKills[GameGlobalInfo.GlobalInfo.selLevelNo]){
				deadBoatmans += 1;
				
					playerCtl.boatmanScore.text = GameGlobalInfo.GlobalInfo.boatmanKills[GameGlobalInfo.GlobalInfo.selLevelNo]+" / "+ deadBoatmans.ToString();
				
				
				
				if(deadBoatmans == GameGlobalInfo.GlobalInfo.boatmanKills[GameGlobalInfo.GlobalInfo.selLevelNo] ){
					print("任务完成");
					UIData._Instance.ShowAd("main");
					renwupanel.SetActive(true);
				}
				
			}
		}else if(deadTag == "YachtMan" || deadTag == "YachtWoman"){
			if(deadYachtmans < GameGlobalInfo.GlobalInfo.yachtmanKills[GameGlobalInfo.GlobalInfo.selLevelNo]){
				deadYachtmans += 1;
				
					playerCtl.yachtmanScore.text = GameGlobalInfo.GlobalInfo.yachtmanKills[GameGlobalInfo.GlobalInfo.selLevelNo]+" / "+ deadYachtmans.ToString();
				
				
				if(deadYachtmans == GameGlobalInfo.GlobalInfo.yachtmanKills[GameGlobalInfo.GlobalInfo.selLevelNo]){
					print("任务完成");
					UIData._Instance.ShowAd("main");
					renwupanel.SetActive(true);
				}
			}
		}else if(deadTag == "BeachMan" || deadTag == "BeachWoman"){
			if(deadBeachmans < GameGlobalInfo.GlobalInfo.beachmanKills[GameGlobalInfo.GlobalInfo.selLevelNo]){
				deadBeachmans += 1;
				
				playerCtl.beachmanScore.text = GameGlobalInfo.GlobalInfo.beachmanKills[GameGlobalInfo.GlobalInfo.selLevelNo]+" / "+ deadBeachmans.ToString();
				
				
				if(deadBeachmans == GameGlobalInfo.GlobalInfo.beachmanKills[GameGlobalInfo.GlobalInfo.selLevelNo]){
					print("任务完成");
					UIData._Instance.ShowAd("main");
					renwupanel.SetActive(true);
				}
			}
		}else{
			if(deadHousemans < GameGlobalInfo.GlobalInfo.housemanKills[GameGlobalInfo.GlobalInfo.selLevelNo]){
				deadHousemans += 1;

				
				playerCtl.housemanScore.text = GameGlobalInfo.GlobalInfo.housemanKills[GameGlobalInfo.GlobalInfo.selLevelNo]+" / "+ deadHousemans.ToString();

				if(deadHousemans == GameGlobalInfo.GlobalInfo.housemanKills[GameGlobalInfo.GlobalInfo.selLevelNo]){
					print("任务完成");
					UIData._Instance.ShowAd("main");
					renwupanel.SetActive(true);
				}
			}			
		}
	}
	
	public void close(){
		// Hides the banner ad and the task panel opened by ShowKillScore.
		UIData._Instance.hideAdBN();
		renwupanel.SetActive(false);
	}
	public void IncreaseScore(){
	
	}
	
	//======================================================================
	//  进度条控制FAILED
	//======================================================================
	IEnumerator Failed(){//停留三秒后失败，弹出失败界面
		UIData._Instance.ShowAd("noshow");		//失败后隐藏插屏广告
		// LevelEnd is set before the yield, which stops Update from starting Failed again and
		// makes OnTriggerEnter ignore further hits.
		GameGlobalInfo.GlobalInfo.gameState = GameGlobalInfo.GlobalInfo.enumGameState.LevelEnd;
		
		playerCtl.playerAnimation.Play("Death");
		// Time still flows during this wait, so the death animation plays for 3 seconds before
		// FadeInScreen freezes everything.
		yield return new WaitForSeconds(3.0f);
		
		FadeInScreen();	
		FailedWin.SetActive(true);
	}
	
	//======================================================================
	//  进度条控制Congrat
	//======================================================================
	void Congrat(){
		Time.timeScale = 0.0f;
		UIData._Instance.ShowAd("noshow");
		FadeInScreen();	
		// Index 4 is the last of the five levels, so it shows the final window and saves nothing.
		if(GameGlobalInfo.GlobalInfo.selLevelNo == 4){	//通关
			lastCongratWin.SetActive(true);			
		}else{		//成功
			// Unlocks the next level only if MaxLevel is lower: finishing index 1 with MaxLevel 1
			// stores 2, while replaying index 0 afterwards leaves 2.
			if(GameGlobalInfo.GlobalInfo.getMaxLevel() < GameGlobalInfo.GlobalInfo.selLevelNo+1)
				PlayerPrefs.SetInt("MaxLevel", GameGlobalInfo.GlobalInfo.selLevelNo+1);		
			CongratWin.SetActive(true);
		}
	}
	
	IEnumerator SetKillFlag(){
		killWhileFlag = true;
		yield return new WaitForSeconds(1.0f);
		killWhileFlag = false;
	}
	

}
