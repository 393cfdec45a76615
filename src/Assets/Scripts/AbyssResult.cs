/*
 * Value record of one abyss run, holding hero id and level, the stage reached, the recorded time
 * and a version number; the constructor copies its five arguments as given.
 */
using UnityEngine;

public struct AbyssResult{
    public int heroId;
    public int heroLv;
	public int reachedStage;
	public float recordTime;
    public int versionX1000;

    public AbyssResult(int newHeroId, int newHeroLv, int newReachedStage, float newRecordTime, int version1){
        heroId = newHeroId;
        heroLv = newHeroLv;
        reachedStage = newReachedStage;
        recordTime = newRecordTime;
        versionX1000  = version1;
    }
}
