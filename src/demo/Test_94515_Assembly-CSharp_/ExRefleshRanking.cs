/*
 * Ranking-query callback that, on success, copies each received score's extra data onto the
 * matching entries of DataManager's two cached score lists, matched by member number. A failed
 * result changes nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using static HSPRanking;

public class ExRefleshRanking : HSPQueryScoresByScopeCB
{
    public ExRefleshRanking()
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
                long loaderID = loader.GetMemberNo();
                // Linear search: only the first entry whose user has this member number is
                // updated, then the loop breaks.
                for(int ii =0; ii < DataManager._instance._gameScoreListAll.Count;ii++)
                {
                    if(DataManager._instance._gameScoreListAll[ii]._user._memberNo == loaderID)
                    {
                        DataManager._instance._gameScoreListAll[ii].SetExdataInfo(loader.GetExtraData());
                        break;
                    }
                }
                // The second list is searched on its own, whether or not the first list had a
                // match.
                for(int ii =0; ii < DataManager._instance._gameScoreList.Count;ii++)
                {
                    if(DataManager._instance._gameScoreList[ii]._user._memberNo == loaderID)
                    {
                        DataManager._instance._gameScoreList[ii].SetExdataInfo(loader.GetExtraData());
                        break;
                    }
                }
            }
        }
    }
}
