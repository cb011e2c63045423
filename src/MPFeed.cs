/*
 * Drives a two-panel message feed. Callers add entries through AddMessage, and Tick, called each
 * frame, shows one buffered entry at a time: Major and Timer entries go on the big panel and Minor
 * entries on the small one. Initialize must run first, because it creates the buffer and hides
 * both panels. The shown entry counts down its life on its panel. Once that life runs out, the
 * entry is marked for death, which plays the exit animation. Only when that animation ends is the
 * panel hidden and the entry removed, so Tick can pick the next one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class MPFeed
{

    public enum FeedModes { Queue = 0,Priority = 1}
    public FeedModes feedMode;
    /// <summary>
    /// The numeric order matters, because Priority mode compares these values: Timer outranks
    /// Major, which outranks Minor.
    /// </summary>
    public enum MessageImportance { Minor = 0, Major = 01,Timer = 2}
    public enum MessageType { Neutral = 0, Friendly = 1,Hostile = 2}

    public float defaultFeedLife;
    public FeedUI bigMessageFeed;
    public FeedUI smallMessageFeed;
    public FeedColors friendlyMessage;
    public FeedColors hostileMessage;
    public FeedColors neutralMessage;
    /// <summary>
    /// Pending entries. The shown entry also stays here, normally at index 0, until Tick recycles
    /// it.
    /// </summary>
    List<FeedEntry> messageBuffer;
    /// <summary>
    /// The entry currently on a panel, or null when the feed is idle. GetCurrentFeed works out the
    /// active panel from its importance.
    /// </summary>
    FeedEntry currentMessage;

    public void Initialize()
    {
        messageBuffer = new List<FeedEntry>();
        currentMessage = null;
        smallMessageFeed.Deactivate();
        bigMessageFeed.Deactivate();
	}

    /// <summary>
    /// Each call either moves the shown entry through aging, mark-for-death and recycling, or, when
    /// the feed is idle, looks for the next entry. Expiry spans several calls: one marks the entry
    /// and starts the exit animation, and later calls wait until that animation has finished.
    /// </summary>
    public void Tick(float deltaTime)
    {
        if(GetCurrentFeed() != null)
        {
            if(GetCurrentFeed().HasExpired)
            {
                if(GetCurrentFeed().ReadyToRecycle())
                {
                    GetCurrentFeed().Deactivate();
                    // Removing the entry here stops the next priority search from landing on it
                    // again. Entries ahead of it were already dropped by InitializeNewMessage.
                    if(messageBuffer.Contains(currentMessage))
                        messageBuffer.Remove(currentMessage);

                    currentMessage = null;
                }
                else if(!GetCurrentFeed().MarkedForDeath)
                    GetCurrentFeed().MarkForDeath();
            }
            else
                GetCurrentFeed().AgeEntry(Time.deltaTime);
        }
        else
            CheckForNewEntries();
    }

    /// <summary>
    /// When the feed is idle, the chosen entry is shown at once. When something is shown, a Timer
    /// that follows a Timer is swapped in place without an intro. Any other new entry only ends the
    /// current one early, and Tick displays the newcomer once the exit animation finishes.
    /// </summary>
    private void CheckForNewEntries()
    {
        int newMessageIndex = FindNextMessageIndex(feedMode);

        if(GetNewMessage(newMessageIndex) != null)
        {
            if(GetCurrentFeed() != null)
            {
                if(currentMessage.importance == MessageImportance.Timer && GetNewMessage(newMessageIndex).importance == MessageImportance.Timer)
                {
                    InitializeNewMessage(newMessageIndex, true);
                }
                else if(!GetCurrentFeed().MarkedForDeath)
                    GetCurrentFeed().MarkForDeath();
            }
            else
                InitializeNewMessage(newMessageIndex, false);
        }
    }

    /// <summary>
    /// Only Priority mode scans the buffer. It returns the last index whose importance is at least
    /// the shown entry's, or simply the last index when nothing is shown. Example: buffer [Major,
    /// Minor, Timer] with a Major shown gives 2. Other modes return -1, which GetNewMessage treats
    /// as no message.
    /// </summary>
    private int FindNextMessageIndex(FeedModes feedMode)
    {
        int newMessageIndex = -1;

        if(feedMode == FeedModes.Priority)
        {
            for(int x=0; x < messageBuffer.Count; x++)
            {
                if(x != newMessageIndex)
                {
                    if(currentMessage == null || (int)messageBuffer[x].importance >= (int)currentMessage.importance)
                        newMessageIndex = x;
                }
            }
        }

        return newMessageIndex;
    }

    private FeedEntry GetNewMessage(int index)
    {
        // Rejects out-of-range indexes and the shown entry itself, which a priority search can
        // pick because its importance equals its own.
        if(index >= 0 && index < messageBuffer.Count && messageBuffer[index] != currentMessage)
            return messageBuffer[index];
        
        return null;
    }

    private void InitializeNewMessage(int newMessageIndex, bool suppressIntroAnim = false)
    {
        if(GetNewMessage(newMessageIndex) != null)
        {
            FeedEntry newMessage = messageBuffer[newMessageIndex];
            if(newMessage.importance == MessageImportance.Major || newMessage.importance == MessageImportance.Timer)
                bigMessageFeed.Activate(newMessage, suppressIntroAnim);
            else if(newMessage.importance == MessageImportance.Minor)
                smallMessageFeed.Activate(newMessage, suppressIntroAnim);

            // Drops every entry ahead of the chosen one, including skipped lower entries and a
            // previous entry still in the buffer, so the new entry ends up at index 0. Example:
            // choosing index 2 removes indexes 0 and 1.
            messageBuffer.RemoveRange(0, newMessageIndex);
            currentMessage = newMessage;
        }
        else
            currentMessage = null;
    }

    private FeedUI GetCurrentFeed()
    {
        if(currentMessage != null)
        {
            if(currentMessage.importance == MessageImportance.Minor)
                return smallMessageFeed;
            else if(currentMessage.importance == MessageImportance.Major || currentMessage.importance == MessageImportance.Timer)
                return bigMessageFeed;
        }
        
        return null;
    }

    public void AddMessage(MessageImportance importance, MessageType messageType, string message, Card leftCard, Card rightCard, float life = -1)
    {
        // A life of -1 means use defaultFeedLife. Timer entries then get a fixed 0.25 seconds
        // whatever was passed.
        life = life != -1 ? life : defaultFeedLife;
        if(importance == MessageImportance.Timer)
        {
            life = .25f;
        }

        // Neutral, and any value without a case, keeps the neutral colors.
        FeedColors colorFormat = neutralMessage;
        switch(messageType)
        {
            case MPFeed.MessageType.Friendly:
                colorFormat = friendlyMessage;
                break;
            case MPFeed.MessageType.Hostile:
                colorFormat = hostileMessage;
                break;
        }

        FeedEntry entry = new FeedEntry(importance, colorFormat, message, leftCard, rightCard, life);
        messageBuffer.Add(entry);
        // Checking right away lets an entry of equal or higher importance show immediately when
        // the feed is idle, or cut the shown one short.
        CheckForNewEntries();
    }

    public class FeedEntry
    {
        public MessageImportance importance;
        public FeedColors colorFormat;
        public string message;
        public Card leftCard;
        public Card rightCard;
        public float life;

        public FeedEntry(MessageImportance importance, FeedColors colorFormat, string message, Card leftCard, Card rightCard, float life)
        {
            this.importance = importance;
            this.colorFormat = colorFormat;
            this.message = message;
            this.leftCard = leftCard;
            this.rightCard = rightCard;
            this.life = life;
        }
    }

    /// <summary>
    /// One on-screen panel. It keeps its own life countdown, copied from the entry, and a
    /// marked-for-death flag that controls when it can be recycled.
    /// </summary>
    [System.Serializable]
    public class FeedUI
    {
        public FeedEntry feedEntry;
        public GameObject itemRoot;
        public CardImage leftCard;
        public CardImage rightCard;
        public Text text;
        public Image topGlow;
        public Image bottomGlow;
        public Image topGlint;
        public Image bottomGlint;
        public Animator animator;
        public string animationStateEnter;
        public string animationStateExit;

        bool markedForDeath;
        float life;
        
        public void Activate(FeedEntry feedEntry, bool suppressIntroAnim = false)
        {
            itemRoot.SetActive(true);
            UpdateUI(feedEntry);
            // The intro still plays if the panel was in the middle of its exit, so a Timer swapped
            // in during an exit animation comes back visibly. The flag is cleared afterwards.
            if(!suppressIntroAnim || markedForDeath)
                animator.Play(this.animationStateEnter);
            
            markedForDeath = false;
        }

        public void UpdateUI(FeedEntry feedEntry)
        {
            this.feedEntry = feedEntry;
            text.text = feedEntry.message;
            text.color = feedEntry.colorFormat.textColor;
            topGlow.color = feedEntry.colorFormat.border;
            bottomGlow.color = feedEntry.colorFormat.border;
            topGlint.color = feedEntry.colorFormat.glint;
            bottomGlint.color = feedEntry.colorFormat.glint;
            this.leftCard.SetCard(feedEntry.leftCard);
            this.rightCard.SetCard(feedEntry.rightCard);
            // Each card image is hidden when the entry has no card on that side.
            this.leftCard.gameObject.SetActive(feedEntry.leftCard != null);
            this.rightCard.gameObject.SetActive(feedEntry.rightCard != null);
            life = feedEntry.life;
        }

        public void Deactivate()
        {
            feedEntry = null;
            text.text = string.Empty;
            leftCard.SetCard(null);
            rightCard.SetCard(null);
            life = 0;
            animator.Stop();
            itemRoot.SetActive(false);
        }

        public void AgeEntry(float deltaTime)
        {
            life -= deltaTime;
        }

        /// <summary>
        /// Calling this again has no effect. Zeroing life keeps HasExpired true, and the exit
        /// animation plays only if the panel is active in the hierarchy.
        /// </summary>
        public void MarkForDeath()
        {
            if(!markedForDeath)
            {
                markedForDeath = true;
                life = 0;
                if(IsActive)
                    animator.Play(animationStateExit);
            }
        }

        /// <summary>
        /// True once the panel is marked and either hidden or with its animator's layer 0 in
        /// neither the enter nor the exit state, meaning the exit animation has ended.
        /// </summary>
        public bool ReadyToRecycle(){return markedForDeath && (!IsActive || !IsAnimating);}
        public bool HasExpired{get{return life <= 0;}}
        public bool MarkedForDeath{get{return markedForDeath;}}
        public bool IsActive{get{return itemRoot.activeInHierarchy;}}
        public bool IsAnimating{get{return InIntroState || InExitState;}}
        public bool InIntroState{get{return animator.GetCurrentAnimatorStateInfo(0).IsName(animationStateEnter);}}
        public bool InExitState{get{return animator.GetCurrentAnimatorStateInfo(0).IsName(animationStateExit);}}
    }

    [System.Serializable]
    public struct FeedColors
    {
        public Color textColor;
        public Color border;
        public Color glint;
    }
}
