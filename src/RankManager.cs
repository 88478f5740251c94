/*
 * Computes and stores per-stage results for story mode. setRankBase or setRankTime write each
 * stage's reference data (time, item count, time step) into story.rankBase. setClearParam then
 * turns a stage's raw point and clear time into a total, a rank from 1 to 5 and a saved SCENE
 * record in saveData.scene. The remaining getters combine those records for the scenario results
 * screen. Stage numbers are 1-based throughout and index the arrays at stage-1.
 */
using UnityEngine;

public class RankManager : MonoBehaviour {
	
	GlobalDataControl data_control;
	GlobalDataControl.STORY_DATA story;
    GlobalDataControl.GAME_INIT gameInit;

	//定数（本来inspectorで編集できること）
	private int BasePoint = 100;//１ステージの基礎点
	private int ComboPoint = 20;//１コンボの基礎点
	private int ComboPointMax = 100;//１コンボの最大点
	private float TimeBonusPar = 2.5f;//クリア時間ボーナスの最大倍率
	private int Level1 = 25;//クリア時間ボーナスランク１のステージの割合
	private int Level2 = 75;//クリア時間ボーナスランク２のステージの割合
    void Awake(){
		data_control = GetComponent<GlobalDataControl>();
        story = data_control.story;
        gameInit = data_control.gameInit;
    }



	/// <summary>
	/// Each call replaces the whole entry, so fields this method doesn't set, such as delimiter and
	/// itemcount, go back to their defaults; setRankTime likewise resets point and combo.
	/// </summary>
	public void setRankBase(int stage , float time, int point, int combo ){
	
		story.rankBase[stage-1] = new GlobalDataControl.STORY_BASE();
		story.rankBase[stage-1].time = time;
		story.rankBase[stage-1].point = point;
		story.rankBase[stage-1].combo = combo;

	}
	
	public void setRankTime(int stage, float time ,float delimiter, int itemcount){
	
		story.rankBase[stage-1] = new GlobalDataControl.STORY_BASE();
		story.rankBase[stage-1].time = time;
		story.rankBase[stage-1].delimiter = delimiter;
		story.rankBase[stage-1].itemcount = itemcount;
		
	}
	
	//コンボ獲得ポイントを計算する関数
	private int getComboPoint(int combo){
	
		int total = 0;
		
		// Adds min(i × ComboPoint, ComboPointMax) for each combo step: combo 7 gives
		// 20+40+60+80+100+100+100 = 500, and combo 0 or less gives 0.
		for(int i = 1;i<=combo;i++){
			
			int add = i * ComboPoint;
			if(add > ComboPointMax)
				add = ComboPointMax;
			total += add;
					
		}
		
		return total;
		
	}
	
	//ワールド選択画面に渡すデータを作る関数（クリアタイム獲得ポイント）
	public int getTimePoint(int stage, float time){
	
		GlobalDataControl.STORY_BASE base_rank = story.rankBase[stage-1];
	
		// The full time bonus is item count × BasePoint × TimeBonusPar; 4 items give 400 and then
		// 1000.
		int point_base = base_rank.itemcount * BasePoint;
		int point = (int)(point_base * TimeBonusPar);
	
		// res is the clear time as a rounded-up percentage of the stage's reference time.
		int res = Mathf.CeilToInt((time / base_rank.time) * 100);
		
		// Up to Level1 percent the bonus falls from full to half in delimiter-sized steps. With
		// reference time 120, delimiter 10 and 4 items, time 21 gives res 18 and floor(20/10)=2
		// steps out of floor(12×0.25)=3, so 1000 - 500×2/3 → 667.
		if (res <= Level1) {
						return point - (int)((point / 2.0F) * Mathf.Floor ((time - 1) / base_rank.delimiter) / Mathf.Floor ((base_rank.time / base_rank.delimiter) * (Level1 / 100.0F)));
				} else if (res <= Level2) {
						return (int)((point / 2.0F) - (point / 2.0F) * Mathf.Floor ((time - Mathf.Floor ((base_rank.time / base_rank.delimiter) * (Level1 / 100.0F)) * base_rank.delimiter - 1) / base_rank.delimiter) / (Mathf.Floor ((base_rank.time / base_rank.delimiter) * (Level2 / 100.0F)) - Mathf.Floor ((base_rank.time / base_rank.delimiter) * (Level1 / 100.0F)))) ;
				} else {
						return 0;
				}
	
	}
	
	//ワールド選択画面に渡すデータを作る関数（クリアしたランクｂ０）
	public bool setClearParam(int stage , float time, int point, int combo, int combomax){
	
	
		GlobalDataControl.STORY_BASE base_rank = story.rankBase[stage-1];

		bool miss = false;
	
		// A negative point counts as a miss: the stored point becomes 0 with no time bonus, and
		// the rank stays 5.
		if(point < 0){
			point = 0;
			miss = true;
		}
	
		int timepoint = 0;
		int rank = 5;
		
		if(!miss){
			timepoint = getTimePoint(stage, time);
			int comboMaxPoint = getComboPoint(base_rank.itemcount-1);
			int base_point = base_rank.itemcount * BasePoint;
			int time_point_max = (int)(base_point * TimeBonusPar);
			// maxpoint is the best possible total; 4 items give combo 20+40+60=120, base 400 and
			// time bonus 1000, so 1520.
			int maxpoint =  comboMaxPoint + base_point + time_point_max;
		
			// Score percentage, rounded up: point 800 plus time bonus 667 over 1520 gives 97.
			float point_par = Mathf.Ceil((((float)point + (float)timepoint) / maxpoint) * 100);
			int[] rankarr = getRankRange();
			
			// The first threshold the percentage strictly exceeds sets rank i+1; exceeding none
			// leaves rank 5.
			for(int i=0;i<rankarr.Length;i++){
			
				if(point_par > rankarr[i]){
					rank = i+1;
					break;
				}
				
			}
		
		
		}

		
	
		// The record is replaced whole, with the time bonus added into its point and clear set to
		// true.
		data_control.saveData.scene[stage-1] = new GlobalDataControl.SCENE();
		data_control.saveData.scene[stage-1].time = time;
		data_control.saveData.scene[stage-1].point = point + timepoint;
		data_control.saveData.scene[stage-1].combo = combo;
		data_control.saveData.scene[stage-1].combomax = combomax;
		data_control.saveData.scene[stage-1].rank = rank;
		data_control.saveData.scene[stage-1].date = UnixTime.Now;
		data_control.saveData.scene[stage-1].clear = true;
		
		
		return true;
	
	}

    private int[] getRankRange() {

        int[] range = new int[gameInit.rankRange.Length];


        float searchPar = 0f;
        float lightPar = 0f;

        // Search modes other than DEFAULT multiply every threshold by as little as 0.9 × 0.85, so
        // a given percentage beats more of them.
        switch (data_control.story.search_mode) {
            case SEARCH_MODE.DEFAULT:
                searchPar = 1f;
                lightPar = 1f;
                break;
            case SEARCH_MODE.SILHOUETTEANDLIGHT:
                searchPar = 1f;
                lightPar = 0.85f;
                break;
            case SEARCH_MODE.NOMALTEXT:
                searchPar = 0.95f;
                lightPar = 1f;
                break;
            case SEARCH_MODE.NOMALTEXTANDLIGHT:
                searchPar = 0.95f;
                lightPar = 0.85f;
                break;
            case SEARCH_MODE.ANAGRAMTEXT:
                searchPar = 0.9f;
                lightPar = 1f;
                break;
            case SEARCH_MODE.ANAGRAMTEXTANDLIGHT:
                searchPar = 0.9f;
                lightPar = 0.85f;
                break;
            default:
                searchPar = 1f;
                lightPar = 1f;
                break;
        }


        for(int i=0;i<gameInit.rankRange.Length;i++){

            // Rounded down: a threshold of 90 in ANAGRAMTEXTANDLIGHT becomes 90 × 0.9 × 0.85 =
            // 68.85, stored as 68.
            range[i] =  Mathf.FloorToInt(gameInit.rankRange[i] * searchPar * lightPar);

        }

        return range;

    }
    
    //rnakListから取得
    public string getRank(int stage){
        // Ranks are 1-based, while rankList is 0-based.
        return gameInit.rankList[getRankToInt(stage)-1];
    }

    public int getRankToInt(int stage) {
        return data_control.saveData.scene[stage - 1].rank;
    }
	
	//シナリオ成績画面に渡すデータを作る
	public int getTotalPoint(){
		int total = 0;
		foreach(GlobalDataControl.SCENE scene in data_control.saveData.scene){
		
			if(scene.clear){	
				total += scene.point;
			}
		}
		
		// The stored bonus point is added once, on top of the cleared stages.
		total += data_control.saveData.bonuspoint;
		return total;
	}
	
	//合計コンボ数
	public int getTotalCombo(){
		
		int total = 0;
		foreach(GlobalDataControl.SCENE scene in data_control.saveData.scene){
		
			if(scene.clear ){
				total += scene.combo;
			}
		}
		
		return total;
	}
	
	//最大コンボ
	public int getTotalComboMax(){
		
		int total = 0;
		foreach(GlobalDataControl.SCENE scene in data_control.saveData.scene){
		
			if(scene.clear ){
				if(total < scene.combomax){
					total = scene.combomax;	
				}
			}
		}
		
		return total;
	}
	
	//合計タイム
	public float getTotalTime(){

		float total = 0;
		foreach(GlobalDataControl.SCENE scene in data_control.saveData.scene){
		
			if(scene.clear){
				total += scene.time;
			}
		}
		
		return total;
	}
	
	//合計ランクテキスト
	public string getTotalRank(){
        return gameInit.rankList[getTotalRankToInt() - 1];
    }
	//合計ランク番号
	public int getTotalRankToInt(){
		
		
		//最終的に戻りたいデータ
		int res = 0;
		
		int rk1 = 0;
		int clear = 0;
		foreach(GlobalDataControl.SCENE scene in data_control.saveData.scene){
			if(scene.clear){
				clear ++;
				if(scene.rank == 1){
					rk1 ++;
				}
			}
		}

        int stage_gap = data_control.getStageGap();
        // Clearing every stage of the story (story_all minus the stage gap) gives 1 if all are
        // rank 1 and 2 otherwise. Fewer clears give 3 from 6 - gap, 4 from 4 - gap, and 5 below
        // that.
        if (clear == data_control.gameInit.story_all - stage_gap) {
			if(rk1 == data_control.gameInit.story_all - stage_gap){
				res = 1;
			}else{
				res = 2;
			}
		}else if (clear >= 6 - stage_gap) {
			res = 3;
		}else if (clear >= 4 - stage_gap) {
			res = 4;
		}else{
			res = 5;
		}
		
		return res;
		
	}

    // 起動中のステージ数を取得
    public int getCheckStage() {
        int num = 0;
        foreach (GlobalDataControl.SCENE scene in data_control.saveData.scene) {
            // Every stage recorded by setClearParam has a rank from 1 to 5, so this counts the
            // recorded stages across all saved scenes.
            if (scene.rank > 0) {
                num++;
            }
        }
        return num;
    }

    // クリアした章番号を取得（０オリジン）
    public int getClearScenario() {
        int clear_scenario = 0;
        if (gameInit.story_all >0)
        {
            int checkScene_num = getCheckStage();
            // Integer division: 25 recorded stages with story_all 10 give chapter 2; the story_all
            // check avoids dividing by zero.
            clear_scenario = Mathf.FloorToInt(checkScene_num / gameInit.story_all);
        }
        return clear_scenario;
    }

}
