/*
 * Holds static state that every scene reads and writes: ad and sound switches, the in-game or
 * level-end state, the selected level index, per-level kill quotas, the timer settings and the
 * ground-contact flag.
 */
using UnityEngine;

namespace GameGlobalInfo
{
    public static class GlobalInfo
    {
		//广告
		public static bool hideBanner = false;
		public static bool isHeyzapFetch = false;
		public static bool isLeadbolt = true;
		
		
		//游戏状态区
		public static bool soundFlag = true;
    	public enum enumGameState{ Ingame , LevelEnd }
		public static enumGameState gameState = enumGameState.Ingame;		
        public static int selLevelNo=0;
		
		//猎杀区
		public static int[]					swimmanKills=new int[5]{3    , 5   , 10 	 , 0 	  , 0		 };
		public static int[]					boatmanKills=new int[5]{2    , 0   , 0  	 , 0 	  , 0		 };
		public static int[]					yachtmanKills=new int[5]{0   , 0   , 3 	 , 8 	  , 0		 };
		public static int[]					beachmanKills=new int[5]{0   , 3   , 0 	 , 0 	  , 0		 };
		public static int[]					housemanKills=new int[5]{0   , 0   , 0 	 , 0 	  , 10		 };
		 	
		//跳跃区
		public static float  				timeLimit = 15f;
		public static int   	 			initTimeLimit = 40;
		public static float  				currTimes = 0f;
		
		//游戏线程
		public static bool 					groundFlag = false;
		public static float  				shake = 0.0f;
		
		//获取当前最大关卡
		public static int getMaxLevel(){
			// Returns 0 when MaxLevel was never saved.
			return PlayerPrefs.GetInt("MaxLevel");	
		}

    }
}
