using UnityEngine;
using System.Collections.Generic;

namespace ScriptCommand
{
    /// <summary>
    /// The parser allows coding less complicated scripts by implementing a set of script language building blocks
    /// that are more compact and quicker to write.
    /// </summary>
    public class ScriptParser : MonoBehaviour, ISingleton
    {
        #region Variables
        /// <summary>
        /// Debug tracing switch for the parser.
        /// </summary>
        public bool DebugTrace;

        /// <summary>
        /// List of all recognized keywords and building blocks.
        /// </summary>
        public List<ScriptSyntax> KnownCommands;

        /// <summary>
        /// List of all command blocks that each represent an event and have a keyword attached.
        /// </summary>
        [HideInInspector]
        public List<CommandBlock> Blocks;

        /// <summary>
        /// The index of the root block with which the next new command will be associated.
        /// </summary>
        [HideInInspector]
        public int CurrentBlockIndex;

        /// <summary>
        /// Commands that are inside an "if" or a "foreach" block will only then be executed if the condition is true.
        /// </summary>
        [HideInInspector]
        public bool SkipNextCommand;

        [HideInInspector]
        /// <summary>
        /// A "foreach" command can be stopped early via the "break" command, which would terminate the loop.
        /// </summary>
        public List<bool> Breaks;

        [HideInInspector]
        /// <summary>
        /// Store arguments of foreach loops for each loop.
        /// </summary>
        public List<string> ReplacementSource;
        [HideInInspector]
        public List<string> ReplacementTarget;        
        #endregion

        #region Singleton
        /// <summary>
        /// Private singleton instance.
        /// </summary>
        private static ScriptParser _Instance;

        /// <summary>
        /// Singleton instance getter.
        /// </summary>
        public static ScriptParser Instance
        {
            get { return _Instance; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Unity Awake event.
        /// </summary>
        void Awake()
        {
            SkipNextCommand = false;
            _Instance = this;
            SingletonList.Add(_Instance);
            Breaks = new List<bool>();
            ReplacementSource = new List<string>();
            ReplacementTarget = new List<string>();
            // The object stays inactive, so Update does not run, until LoadScript has built the
            // blocks.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Destroy instance when done.
        /// </summary>
        public void Destroy()
        {
            SingletonList.Remove(_Instance);
            _Instance = null;
        }

        /// <summary>
        /// Load the verbatim script of the current mission
        /// and build it into a list of executable commands.
        /// </summary>
        public void LoadScript()
        {
            gameObject.SetActive(true);
            // Blocks is null until this line runs, which is why the object is only activated just
            // before it.
            Blocks = ScriptBuilder.Instance.BuildScript(MissionManager.Instance.CurrentMission.MissionScript.Script, Instance.KnownCommands);
            // Breaks and the two replacement lists are indexed by block index, so they must get
            // one entry per block. A second load appends further entries instead of clearing the
            // lists.
            for(int i = 0; i < Blocks.Count; i ++)
            {
                Breaks.Add(false);
                ReplacementSource.Add(string.Empty);
                ReplacementTarget.Add(string.Empty);
            }

            // Only blocks whose event name contains "MissionScript" start active; the rest wait
            // for LaunchSubscript.
            ActivateScriptBlock("MissionScript");
        }

        public void ActivateScriptBlock(string name)
        {
            // Every block whose header contains the name is activated, so a short name can also
            // match longer event names.
            for (int i = 0; i < Blocks.Count; i ++)
            {
                // Event names must be within the curly brackets as the first expression.
                int index = Blocks[i].CommandString.IndexOf('{');
                // A block string without '{' gives an index of -1, and Substring then throws.
                if (Blocks[i].CommandString.Substring(0, index).Contains(name))
                {
                    Blocks[i].IsActiveRootBlock = true;
                }
            }
        }


        void Update()
        {
            // Blocks run in list order, once per frame each, while they stay active.
            for(int i = 0; i < Blocks.Count; i ++)
            {
                if (Blocks[i].IsActiveRootBlock)
                {
                    // A break only lasts for the frame in which it was raised; the flag is cleared
                    // before the block runs again.
                    Breaks[i] = false;
                    Blocks[i].Execute();
                    // A block that has not set ParseNext stays active and resumes on the next
                    // frame.
                    if (Blocks[i].ParseNext)
                    {                        
                        // If a block has run to completion once, it will be deactivated at that point.
                        // It could be activated again from another event subscription.
                        Blocks[i].ParseNext = false;
                        Blocks[i].IsActiveRootBlock = false;
                    }
                }
            }
        }

        /// <summary>
        /// The index is a position in Blocks. It must be below Blocks.Count, which is also the
        /// length of Breaks.
        /// </summary>
        public void Break(int blockIndex)
        {
            Breaks[blockIndex] = true;
        }
        #endregion
    }
}
