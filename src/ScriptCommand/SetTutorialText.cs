/*
 * Parses a "SetTutorialText" line of text with an optional duration and picture index, and builds
 * a command that passes all three to the template's SetTutorialText. Missing optional values are
 * replaced by defaults, so Execute always calls the same method.
 */
namespace ScriptCommand
{
    public class SetTutorialText : ScriptSyntax
    {
        public SetTutorialText() { }

        public override bool IsKeyword(ref string[] splitCommand)
        {
            return splitCommand[0] == "SetTutorialText";
        }

        public override ScriptCommand Build(string line)
        {
            var tutorialText = string.Empty;

            ScriptCommand command = null;

            if (GetParameter(line, 0, out tutorialText))
            {
                // Defaults are a duration of 0 and a picture index of -1.
                var duration = 0f;
                var pictureIndex = -1;

                float durationArg;
                int pictureIndexArg;

                // The picture index is read only after a duration was read; for example, text plus
                // a duration of 5 and nothing more gives Duration 5 and PictureIndex -1.
                if (GetParameter(line, 1, out durationArg))
                {
                    duration = durationArg;
                    if (GetParameter(line, 2, out pictureIndexArg))
                    {
                        pictureIndex = pictureIndexArg;
                    }
                }

                command = new SetTutorialTextCommand(tutorialText, duration, pictureIndex);
                command.CommandString = line;
            }

            return command;
        }
    }

    public class SetTutorialTextCommand : ScriptCommand
    {
        string Text;
        float Duration;
        int PictureIndex;

        public SetTutorialTextCommand(string text, float duration, int pictureIndex)
        {
            Text = text;
            Duration = duration;
            PictureIndex = pictureIndex;
        }

        public override bool Execute()
        {
            ScriptManager.Instance.GameScriptTemplate.SetTutorialText(Text, Duration, PictureIndex);
            ParseNext = true;
            return true;
        }
    }
}
