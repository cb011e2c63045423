using System;
using System.Collections.Generic;

using UnityEngine;


[Serializable]
public class CrateList
{
    public List<CrateReward> crates = new List<CrateReward>();

    /// <summary>
    /// Returns the crate that should be rewarded plus any leftover progress (only works well if one item at a time is added to the progress bar)
    /// </summary>
    public CrateReward GetCrateReward(int progress)
    {
        CrateReward c = default(CrateReward);

        // Find top crate on the list - should be defined here or the loop will always return 0 as the crate count.
        if (crates.Count > 0)
        {
            for (int i = 0; i < crates.Count; i++)
            {
                c = crates[i];
                // A reward is reached only when progress goes past its threshold, not when it
                // equals it. When progress exceeds every threshold, the last reward is returned.
                if (progress <= c.progressNeeded) break;
                progress -= c.progressNeeded;
            }
        }

        // No division by 0 errors.
        if (c.progressNeeded > 0)
        {
            // Leftover progress toward c. The modulo only matters when progress is past the last
            // threshold. Example: 25 left against 10 needed gives 5.
            c.progress = progress > c.progressNeeded ? progress % c.progressNeeded : progress;
        }

        return c;
    }

    [Serializable]
    public struct CrateReward
    {
        public List<string> crateNames;
        public int progressNeeded;
        [NonSerialized]
        public int progress;

        public bool available
        {
            get
            {
                // With progressNeeded 0, this is always true.
                return progress >= progressNeeded;
            }
        }
    }
}
