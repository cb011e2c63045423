using System.Linq;

namespace ScriptCommand
{
    /// <summary>
    /// Parses a ShowOnboarding line: messages and windowRectKey are required, and up to five
    /// optional parameters follow in a fixed order.
    /// </summary>
    public class ShowOnboarding : ScriptSyntax
    {
        public ShowOnboarding() { }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "ShowOnboarding";
        }

        public override ScriptCommand Build(string line)
        {
            string messages, windowRectKey;
            float time;
            string targetObject;
            bool showFadedOverlay;
            bool showContinueButton;
            string agentName;
            ScriptCommand command = null;
            if (GetParameter(line, 0, out messages)
               && GetParameter(line, 1, out windowRectKey))
            {
                // Each optional parameter is read only if all earlier ones parsed; the first
                // missing one makes the rest fall back to the constructor defaults. For example, a
                // line with only a time gives targetObject "", no overlay, no continue button and
                // an empty agent name.
                if (GetParameter(line, 2, out time))
                {
                    if (GetParameter(line, 3, out targetObject))
                    {
                        if (GetParameter(line, 4, out showFadedOverlay))
                        {
                            if (GetParameter(line, 5, out showContinueButton))
                            {
                                if (GetParameter(line, 6, out agentName))
                                {
                                    command = new ShowOnboardingCommand(messages, windowRectKey, time, targetObject, showFadedOverlay, showContinueButton, agentName);
                                }
                                else
                                {
                                    command = new ShowOnboardingCommand(messages, windowRectKey, time, targetObject, showFadedOverlay, showContinueButton);
                                }
                            }
                            else
                            {
                                command = new ShowOnboardingCommand(messages, windowRectKey, time, targetObject, showFadedOverlay);
                            }
                        }
                        else
                        {
                            command = new ShowOnboardingCommand(messages, windowRectKey, time, targetObject);
                        }
                    }
                    else
                    {
                        command = new ShowOnboardingCommand(messages, windowRectKey, time);
                    }
                }
                else
                {
                    command = new ShowOnboardingCommand(messages, windowRectKey);
                }
            }
            // Null when either required parameter fails to parse.
            if (command != null)
            {
                command.CommandString = line;

            }
            return command;
        }
    }

    public class ShowOnboardingCommand : ScriptCommand
    {
        string element;
        string messages;
        string windowRectKey;
        private float time;
        private string targetObject;
        private bool showFadedOverlay;
        private bool showContinueButton;
        private string agentName;

        /// <summary>
        /// A command constructor to request showing an onboarding prompt above a GUI element
        /// </summary>
        /// <param name="messages"> is a comma seperated list of message keys from the CommanderMessages Table</param>
        /// <param name="windowRectKey">is the key in the GUI element's rect string dict</param>
        /// <param name="time">is the time the message displays</param>
        /// <param name="targetObject">is the targetObject for the Onboarding Prompt to look at. It also sets focus to that object</param>
        /// <param name="showFadedOverlay">is whether or not a faded overlay appears</param>
        /// <param name="showContinueButton">is whether or not the "press any key to continue" message should appear" </param>
        public ShowOnboardingCommand(string messages, string windowRectKey, float time = -1, string targetObject="", bool showFadedOverlay = false, bool showContinueButton = false, string agentName = "")
        {
            this.messages = messages;
            this.windowRectKey = windowRectKey;
            this.time = time;
            this.targetObject = targetObject;
            this.showFadedOverlay = showFadedOverlay;
            this.showContinueButton = showContinueButton;
            this.agentName = agentName;
        }

        /// <summary>
        /// ParseNext is set before the call, and the command's result is whatever ShowOnboarding
        /// returns, so it may not finish in one step.
        /// </summary>
        public override bool Execute()
        {
            ParseNext = true;
            return ScriptManager.Instance.GameScriptTemplate.ShowOnboarding(this.messages, this.windowRectKey, time, targetObject, showFadedOverlay, showContinueButton, agentName);
        }
    }

}
