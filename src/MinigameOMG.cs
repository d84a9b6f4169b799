/*
 * Converts a score into a currency count in tiers read from minigame data, then caps it at the max
 * payout.
 */
using UnityEngine;

public class MinigameOMG : MonoBehaviour 
{
    public Minigame minigame;
    
    public int ComputeBeatnickels(int score)
    {
        int bnBy = minigame.GetDataInt("reward_bn_increment");
        int scoreBy = minigame.GetDataInt("reward_score_increment");
        int maxPayout = minigame.GetDataInt("max_payout");
        
		int beatnickelCount = 0;
        // Each tier takes up to scoreBy points at a divisor that falls from bnBy to 1, and the
        // last tier takes the rest. With bnBy 3, scoreBy 10 and a score of 25, this gives 10/3 +
        // 10/2 + 5/1 = 3 + 5 + 5 = 13.
        for(int n=bnBy; n > 0; --n)
        {
            if(score <= 0)
                break;
            
            int s;
            if(n == 1)
                s = score;
            else
                s = Mathf.Min(score, scoreBy);
            
            beatnickelCount += (s / n);
            
            score -= s;
        }
        
        if(beatnickelCount > maxPayout)
            beatnickelCount = maxPayout;
        
        return beatnickelCount;
    }

}
