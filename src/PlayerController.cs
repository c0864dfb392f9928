/*
 * Runs one level of the whale game for the index in GlobalInfo.selLevelNo. StartLevel resets
 * shared state, activates that level's set, places the player and shows only the scoreboards that
 * the level's quotas use. FixedUpdate turns TouchController axes into rigidbody velocity with
 * walk, run and jump states, while Update turns the body and picks turn animations. OnGUI marks
 * TargetMan objects ahead, collisions with the Plane keep the shared groundFlag, and the button
 * handlers pause, resume or reload scenes. KillScript reads the same GlobalInfo state, timeSlider
 * and labels.
 */
using UnityEngine;
using System.Collections;
using GameGlobalInfo;
using System.Collections.Generic;

//======================================================================
//  游戏场景控制
//======================================================================
public class PlayerController : MonoBehaviour
{
	//常量字段：
	private const float runSeconds = 0.7f;		//第一次跑步持续时间
	
	//公开字段：	
	public GameObject[] levelSets;					//场景集
	/// <summary>
	/// Indexed by selLevelNo like levelSets; StartLevel copies the position and rotation of the
	/// entry for the level.
	/// </summary>
	public Transform[] playerStartPositions;		//起始点位装置
	/// <summary>
	/// These are the two slots the scoreboards move to; level index 3 uses only the first, and
	/// index 4 uses neither.
	/// </summary>
	public Transform scorePos1,scorePos2;			//标志位置装置
	public GameObject swimmanScorePos;				//游泳者击杀计分牌
	public GameObject boatmanScorePos;				//渔民击杀计分牌
	public GameObject yachtmanScorePos;				//船夫击杀计分牌
	public GameObject beachmanScorePos;				//沙滩者击杀计分牌
	public GameObject housemanScorePos;				//房子者击杀计分牌
	public UILabel swimmanScore;					//游泳比分
	public UILabel boatmanScore;					//渔民比分
	public UILabel yachtmanScore;					//船夫比分
	public UILabel beachmanScore;					//沙滩者比分
	public UILabel housemanScore;					//房子者比分
	public TouchController myTouchController;		//移动控制器
	public GameObject uiControlls;					//UI控制
	public GameObject pauseWin;						//暂停按钮
	public GameObject exitWin;						//退出窗口
	public GameObject FailedWin;					//失败窗口
	public UILabel LevelLabel;						//标记关卡
	public Animation playerAnimation;				//动画
	public GameObject waterParticle;				//水特效
	public UISlider timeSlider;						//跳跌滑动条
	public AudioClip playerVoice;					//玩家叫声
	public AudioSource gameAudioSource;				//游戏背景音乐
	public AudioClip breakSound;					//物体破碎音
	public GameObject mainpanel;					//返回主界面
	
	//私有字段：	
	public Texture2D TargetTexture; //击杀标志
	/// <summary>
	/// Marker size in pixels, set in Start from the screen width: at 800 wide, a 64-pixel texture
	/// gives 800*64*0.0006 = 30.72.
	/// </summary>
	private Vector2 enemyTargetSize;				//标志路线
	private GameObject[] objs;
	private Vector3 screenPos;			//界面位置
	private float str;					//横向位移
	private float spd;					//纵向位移
	private bool jumpFlag;				//跳起标记
	private bool runFlag;				//奔跑标记
	public GameObject CongratWin;				//成功窗口
	public GameObject fadePlane;				//关卡失败/成功状态
	private CharacterController charact;
	public GameObject jiankangpanel;//健康围栏提示
	/// <summary>
	/// Targets farther away than this are not marked by OnGUI.
	/// </summary>
	private float DistanceSee = 5000.0f;
	/// <summary>
	/// Velocity magnitudes along the body's forward axis; walking scales forwardSpeed by the
	/// vertical axis.
	/// </summary>
	public float forwardSpeed = 800.0f;
	public float forwardRunSpeed = 3500.0f;
	/// <summary>
	/// Counts down the run burst and is reset to runSeconds, 0.7 s of fixed-step time, when the
	/// burst ends.
	/// </summary>
	private float currRunSeconds = runSeconds;
	private Vector3 dir = new Vector3(0.0f,0.0f,0.0f);
	
	//======================================================================
	//  驱动加载
	//======================================================================
	
	//	===============================
	//  驱动加载
	//	===============================	
	void Start() {
		enemyTargetSize.x = Screen.width*TargetTexture.width*0.0006f;
		enemyTargetSize.y = Screen.width*TargetTexture.height*0.0006f;
		StartLevel();
		// showjiankang re-invokes itself, so the health panel reappears every 30 s of scaled time,
		// and a timeScale of 0 holds the timer.
		Invoke("showjiankang",30);
		UIData._Instance.ShowAd("main");

	}
	

	public void showjiankang(){
		print("显示健康");
		jiankangpanel.SetActive(true);
		Invoke("showjiankang",30);
	}
	public void jiankangsure(){
		jiankangpanel.SetActive(false);
		// After confirming the panel, the game stays paused until GameResume.
		GamePause();
	}
	//	===============================
	//  启动关卡
	//	===============================
	public void StartLevel(){
		// Static fields survive Application.LoadLevel, so each reload must reset the state and the
		// ground flag left by the previous run.
		GameGlobalInfo.GlobalInfo.gameState = GameGlobalInfo.GlobalInfo.enumGameState.Ingame;
		GameGlobalInfo.GlobalInfo.groundFlag = false;
		if(GameGlobalInfo.GlobalInfo.soundFlag){
			AudioListener.volume = 1f;
			gameAudioSource.Play();		
		}
		Time.timeScale = 1.0f;
		timeSlider.value = 1.0f;
		myTouchController.gameObject.SetActive(true);
		uiControlls.SetActive(true);//暂停按钮
		// Alpha 0 makes the fade plane fully clear.
		fadePlane.renderer.material.color = Color.Lerp(Color.clear,Color.black,0f);
		levelSets[GameGlobalInfo.GlobalInfo.selLevelNo].SetActive(true);
		transform.position = playerStartPositions[GameGlobalInfo.GlobalInfo.selLevelNo].position;
		transform.localRotation = playerStartPositions[GameGlobalInfo.GlobalInfo.selLevelNo].rotation;

		//标识位置
		if(GameGlobalInfo.GlobalInfo.selLevelNo == 0 ) {
			swimmanScorePos.transform.position = scorePos1.position;
			boatmanScorePos.transform.position = scorePos2.position;
			swimmanScorePos.gameObject.SetActive(true);
			boatmanScorePos.gameObject.SetActive(true);
			swimmanScore.text = GameGlobalInfo.GlobalInfo.swimmanKills[GameGlobalInfo.GlobalInfo.selLevelNo]+ " / 0";
			boatmanScore.text = GameGlobalInfo.GlobalInfo.boatmanKills[GameGlobalInfo.GlobalInfo.selLevelNo]+ " / 0";
		}else if(GameGlobalInfo.GlobalInfo.selLevelNo == 1){ 
			swimmanScorePos.transform.position = scorePos1.position;
			beachmanScorePos.transform.position = scorePos2.position;
			swimmanScorePos.gameObject.SetActive(true);
			beachmanScorePos.gameObject.SetActive(true);
			swimmanScore.text = GameGlobalInfo.GlobalInfo.swimmanKills[GameGlobalInfo.GlobalInfo.selLevelNo]+ " / 0";
			beachmanScore.text = GameGlobalInfo.GlobalInfo.beachmanKills[GameGlobalInfo.GlobalInfo.selLevelNo]+ " / 0";
		}else if(GameGlobalInfo.GlobalInfo.selLevelNo == 2){
			swimmanScorePos.transform.position = scorePos1.position;
			yachtmanScorePos.transform.position = scorePos2.position;
			swimmanScorePos.gameObject.SetActive(true);
			yachtmanScorePos.gameObject.SetActive(true);
			swimmanScore.text = GameGlobalInfo.GlobalInfo.swimmanKills[GameGlobalInfo.GlobalInfo.selLevelNo]+ " / 0";
			yachtmanScore.text = GameGlobalInfo.GlobalInfo.yachtmanKills[GameGlobalInfo.GlobalInfo.selLevelNo]+ " / 0";
		}else if(GameGlobalInfo.GlobalInfo.selLevelNo == 3){
			yachtmanScorePos.transform.position = scorePos1.position;
			yachtmanScorePos.gameObject.SetActive(true);
			yachtmanScore.text = GameGlobalInfo.GlobalInfo.yachtmanKills[GameGlobalInfo.GlobalInfo.selLevelNo]+ " / 0";
		}else{
			housemanScorePos.gameObject.SetActive(true);
			housemanScore.text = GameGlobalInfo.GlobalInfo.housemanKills[GameGlobalInfo.GlobalInfo.selLevelNo]+ " / 0";
		}
		timeSlider.value = 1.0f;
		// KillScript drains the slider by deltaTime/currTimes, so a value of 40 gives a 40-second
		// full bar.
		GameGlobalInfo.GlobalInfo.currTimes = GameGlobalInfo.GlobalInfo.initTimeLimit;
		StartCoroutine("LevelNumShow");
	}

		//===============================
	//  逻辑
	//===============================
	void FixedUpdate() {	
		// No input is applied after the level ends.
		if(GameGlobalInfo.GlobalInfo.gameState == GameGlobalInfo.GlobalInfo.enumGameState.LevelEnd)
			return;	
			
		str = myTouchController.GetAxis("Horizontal");
		spd = myTouchController.GetAxis("Vertical");
		
		KeyboardInput();//键盘控制
		
		//	===============================
		//  扑动持续时间影响跑动动画
		//	===============================
		if(runFlag ){
			if(currRunSeconds > 0) currRunSeconds -= Time.deltaTime;
			else {
				playerAnimation.CrossFade("PlayerWalk");
				playerAnimation["PlayerWalk"].speed = 1.0f;
				runFlag = false;
				currRunSeconds = runSeconds;
			}				
		}
		
		//水特效
		if(spd == 0 && str == 0 || GameGlobalInfo.GlobalInfo.groundFlag)
			waterParticle.SetActive(false);
		else 
			waterParticle.SetActive(true);
		
		//这里减少横向速度、给与一刚开始的扑动
		if(jumpFlag){
			if(runFlag == true){ 
				rigidbody.velocity = transform.forward * forwardRunSpeed;
			}else {	
				rigidbody.velocity = transform.forward * forwardSpeed;
			}
		}else if(runFlag){	//extremely mad runnning
			// While running with no vertical input, the burst still pushes forward at full run
			// speed.
			if(spd == 0){	//extemely mad run
				spd = 1;	//extremely mad run
			}				//extemely run

			rigidbody.velocity = transform.forward * forwardRunSpeed * spd;
		}else{	
			// Negative vertical input moves backward, and spd 0.5 gives 400 units/s. Each branch
			// replaces the whole velocity vector, including its vertical part.
			rigidbody.velocity = transform.forward * forwardSpeed * spd;
		}
	}
	
	void Update() {

		
		Vector3 fromPosition = transform.position;  
		// Casts 2 units along the body's local right axis; a Block_R hit pushes the player back at
		// 3 units/s and skips turning for that frame, even after the level has ended.
		Vector3 direction = transform.TransformDirection(1,0,0);
  		RaycastHit hit;
  		if(Physics.Raycast (fromPosition, direction,out hit, 2) && hit.collider.tag == "Block_R") {
			transform.Translate (-Vector3.forward * 3 * Time.deltaTime);
  		}
 		else {
			if(GameGlobalInfo.GlobalInfo.gameState == GameGlobalInfo.GlobalInfo.enumGameState.LevelEnd)
				return;	
			// Turn animations play only in plain walking, not during a jump, a run burst or Eat,
			// and the axis must pass 0.7 either way to count as a turn.
			if(!jumpFlag && !runFlag && GameGlobalInfo.GlobalInfo.gameState == GameGlobalInfo.GlobalInfo.enumGameState.Ingame && !playerAnimation.IsPlaying("Eat")) {
				if(str < -0.7){
					playerAnimation.CrossFade("LeftRound");
				}else if(str > 0.7){
					playerAnimation.CrossFade("RightRound");
				}else{
					playerAnimation.CrossFade("PlayerWalk");
				}
			}
			//方向改变
			transform.RotateAroundLocal(Vector3.up, Time.deltaTime * str);
  		}
	}

	
	//	===============================
	//  远处目标提示
	//	===============================	
	void OnGUI() {
		if(GameGlobalInfo.GlobalInfo.gameState != GameGlobalInfo.GlobalInfo.enumGameState.Ingame)
			return;		
		// The search runs again on every OnGUI call, which can happen several times per frame.
		objs = GameObject.FindGameObjectsWithTag("TargetMan");
		for (int i = 0 ; i < objs.Length; i ++ ) {
			if(objs[i]) {
				dir = (objs[i].transform.position - transform.position).normalized;
				float direction = Vector3.Dot(dir, transform.forward);
				//距离
				if(direction >= 0.5f){
					float distance = Vector3.Distance(objs[i].transform.position, transform.position);			
				// if target is in range
				if (DistanceSee > distance && objs[i].gameObject != null) {
					dir = (objs[i].transform.position - Camera.main.camera.transform.position).normalized;
					direction = Vector3.Dot(dir, Camera.main.camera.transform.forward);
					
					// Only points in front of the camera are drawn, since WorldToScreenPoint also
					// projects points behind it.
					if(direction > 0) { 
						screenPos = Camera.main.camera.WorldToScreenPoint(objs[i].transform.position);
						// GUI y grows downward, so the screen y is flipped; the marker is centred
						// horizontally with its bottom edge on the target.
						GUI.DrawTexture(new Rect(screenPos.x - enemyTargetSize.x/2.0f, Screen.height - screenPos.y-enemyTargetSize.y, enemyTargetSize.x, enemyTargetSize.y), TargetTexture);
					}

				}
				}
		   	}
		}

	}
	
	//======================================================================
	//  核心控制
	//======================================================================
	
	//===============================
	//  是否奔跑
	//===============================	
	public void RunPlayer() {
		// Uses the same empty-bar guard as Jump and OnPlayerVoice.
		if(timeSlider.value <= 0)
			return;	
		runFlag = true;
		playerAnimation.CrossFade("PlayerWalk");
		playerAnimation["PlayerWalk"].speed = 7.0f;	//跑动时动画速度
	}
	
	//===============================
	//  起跳
	//=============================== 
	public void Jump() {
			// A jump is refused on the ground, during another jump and with an empty bar.
			if(!jumpFlag && !GameGlobalInfo.GlobalInfo.groundFlag && timeSlider.value > 0)
				StartCoroutine(JumpAction());		
	}
	
	
	//======================================================================
	//  whale-Level Number Show
	//======================================================================
	IEnumerator LevelNumShow(){
		LevelLabel.text = "Level "+(GameGlobalInfo.GlobalInfo.selLevelNo+1);
		LevelLabel.gameObject.SetActive(true);
		yield return new WaitForSeconds(0.8f);
		LevelLabel.gameObject.SetActive(false);
	}
	
	//起跳时间响应
	IEnumerator JumpAction(){
		jumpFlag = true;
		playerAnimation.CrossFade("Jump");	
		// jumpFlag stays set for the clip's length, and FixedUpdate uses it to apply jump
		// velocity.
		yield return new WaitForSeconds(playerAnimation.GetClip("Jump").length);		
		playerAnimation.CrossFade("PlayerWalk");	
		jumpFlag = false;	
	}

	//======================================================================
	//  碰撞事件响应
	//======================================================================

	//	===============================
	//  玩家碰撞
	//	===============================
	void OnTriggerEnter(Collider col){
		if(col.gameObject.tag == "Building")
			gameAudioSource.PlayOneShot(breakSound);	

	}
	
	void OnCollisionEnter(Collision collision){
		if(collision.gameObject.tag == "Plane")
		{
			// Ground contact releases rotation and sets groundFlag, which blocks Jump, hides the
			// water effect and stops KillScript's splash.
			rigidbody.freezeRotation = false;
			GameGlobalInfo.GlobalInfo.groundFlag = true;	
		}else if(collision.gameObject.tag == "Building"){
			gameAudioSource.PlayOneShot(breakSound);	
			
		}
	}
	
	void OnCollisionExit(Collision collision){
		if(collision.gameObject.tag == "Plane"){
			rigidbody.freezeRotation = true;
			GameGlobalInfo.GlobalInfo.groundFlag = false;	
		}
	}
	
	public void OnPlayerVoice(){
		if(timeSlider.value <= 0)
			return;
		gameAudioSource.PlayOneShot(playerVoice);
	}
	
	//======================================================================
	//  WIN FAILED 操控
	//======================================================================
	
	public void Replay() {
		UIData._Instance.ShowAd("main");
		pauseWin.SetActive(false);
		// Reloading the scene runs StartLevel again with the unchanged selLevelNo.
		Application.LoadLevel("GamePlay");
	}
	public void Retry() {
		FailedWin.SetActive(false);
		Application.LoadLevel("GamePlay");
	}
	public void NextLevel() {
		CongratWin.SetActive(false);
		// selLevelNo is static, so StartLevel in the reloaded scene picks up the incremented
		// level.
		GameGlobalInfo.GlobalInfo.selLevelNo += 1;
		Application.LoadLevel("GamePlay");
	}
	public void Exit() {
		Application.Quit();
	}
	
	
	//===============================
	//  暂停游戏和继续游戏
	//===============================
	
	public void GamePause() {
		UIData._Instance.ShowAd("noshow");//显示广告
		// FadeInScreen sets timeScale to 0, which stops movement, the bar drain and Invoke timers
		// until GameResume.
		FadeInScreen();
		pauseWin.SetActive(true);
	}	
	
	public void GameResume() {
		UIData._Instance.ShowAd("main");//显示广告
		pauseWin.SetActive(false);
		FadeOutScreen();
	}
	
	//淡出窗口
	void FadeInScreen(){
		Time.timeScale = 0.0f;
		myTouchController.gameObject.SetActive(false);
		uiControlls.SetActive(false);
		fadePlane.renderer.material.color = Color.Lerp(Color.clear,Color.black,0.7f);	
		gameAudioSource.Stop();
	}	
	
	//出现窗口
	void FadeOutScreen(){
		Time.timeScale = 1.0f;
		myTouchController.gameObject.SetActive(true);
		uiControlls.SetActive(true);
		fadePlane.renderer.material.color = Color.Lerp(Color.clear,Color.black,0f);
		// Music restarts only when sound is on, since FadeInScreen stopped it.
		if(GameGlobalInfo.GlobalInfo.soundFlag)
			gameAudioSource.Play();
	}
	
	//返回主界面
	public void LoadMainMenu() {
		UIData._Instance.ShowAd("main");
		// Opens a confirmation panel; sure loads MainMenu and close dismisses it.
		mainpanel.SetActive(true);
	}
	
	public void sure(){
		UIData._Instance.hideAdBN();
		Application.LoadLevel("MainMenu");
	}
	public void close(){
		UIData._Instance.hideAdBN();
		mainpanel.SetActive(false);
	}
	
	
	//显示退出界面
	public void ShowExit(){
		pauseWin.SetActive(false);
		exitWin.SetActive(true);
	}
	
	//退出
	public void quitYesButtonPress(){
		Application.Quit();
	}
	
	//取消退出
	public void quitNoButtonPress(){
		Time.timeScale = 1.0f;
		exitWin.SetActive(false);
	}
	
		//====================================
	//  pc键盘输入－－－－你可以在这里注释掉
	//====================================
	void KeyboardInput() {
		//金牛座上右方向键跑加速
		if(Input.GetKeyDown(KeyCode.UpArrow)){RunPlayer();}
		// GetKey is true every frame the key is held, so each held frame reloads GamePlay at the
		// chosen level index.
		if(Input.GetKey(KeyCode.Alpha1)){GameGlobalInfo.GlobalInfo.selLevelNo = 0;Application.LoadLevel("GamePlay");}
		if(Input.GetKey(KeyCode.Alpha2)){GameGlobalInfo.GlobalInfo.selLevelNo = 1;Application.LoadLevel("GamePlay");}
		if(Input.GetKey(KeyCode.Alpha3)){GameGlobalInfo.GlobalInfo.selLevelNo = 2;Application.LoadLevel("GamePlay");}
		if(Input.GetKey(KeyCode.Alpha4)){GameGlobalInfo.GlobalInfo.selLevelNo = 3;Application.LoadLevel("GamePlay");}
		if(Input.GetKey(KeyCode.Alpha5)){GameGlobalInfo.GlobalInfo.selLevelNo = 4;Application.LoadLevel("GamePlay");}
	}
}
