/*
 * Ranking callback that fills DataManager's previous-ranking list. Each received score becomes a
 * GameScore with grade, score and extra data, and takes the user from the all-scores entry with
 * the same member number. Scores with no matching user are dropped. The list is then sorted with
 * orderComparer and regraded in order, and lastRanking is set true whatever the result.
 */
using UnityEngine;
using System.Collections.Generic;
using static HSPRanking;

public class HSPLastRanking : HSPQueryScoresByScopeCB
{
    public HSPLastRanking()
    {
    }

    // スコア情報受信コールバック関数
    public void OnScoresReceive(HSPScore myScore, List<HSPScore> scores, HSPResult result)
    {
        // 送信したQueryScoresByScopeが成功した場合
        if (result.IsSuccess()) {
            for(int jj = 0; jj < scores.Count;jj++)
            {
                HSPScore loader = scores[jj];
                
                GameScore score = new GameScore();
                score._user = null;
                score._grade = loader.GetGrade();
                score._score = loader.GetScore();
                score._comment = string.Empty;
                score._extraData = string.Empty;
                score._bestAnimal = BlockType.none;
                score._reveiveClover = true;
                
                score.SetExdataInfo(loader.GetExtraData());
                
                long loaderID = loader.GetMemberNo();
                
                
                // There is no break, so if a member appears twice the last matching entry supplies
                // the user.
                for(int ii =0; ii < DataManager._instance._gameScoreListAll.Count;ii++)
                {
                    if(DataManager._instance._gameScoreListAll[ii]._user._memberNo == loaderID)
                    {
                        score._user = DataManager._instance._gameScoreListAll[ii]._user;
                        
                    }
                }
                if(score._user != null)
                {
                    DataManager._instance._gameLastScore.Add(score);
                }
            }
            
            DataManager._instance._gameLastScore.Sort(DataManager._instance.orderComparer);
            // Server grades are overwritten by sorted position, e.g. three kept scores get 1, 2
            // and 3.
            int i = 1;
            foreach(GameScore score in DataManager._instance._gameLastScore)
            {
                score._grade = i;
                i++;
            }
        }
        DataManager._instance.lastRanking = true;
    }
}
