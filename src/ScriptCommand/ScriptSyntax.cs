using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

namespace ScriptCommand
{
    /// <summary>
    /// A ScriptableObject that represents a Script Parser keyword,
    /// used to build ScriptCommands.
    /// </summary>
    public class ScriptSyntax : ScriptableObject
    {
        /// <summary>
        /// This is the base keyword. It matches nothing, and subclasses override the hooks they
        /// need.
        /// </summary>
        public ScriptSyntax()
        {
        }

        /// <summary>
        /// Returns true if the commmand is a proper substring of the given command.
        /// </summary>
        public virtual bool IsKeyword(ref string[] splitCommand)
        {
            return false;
        }

        /// <summary>
        /// Returns true if the keyword needs following commands as part of its command string.
        /// </summary>
        public virtual bool RequireCommands()
        {
            return false;
        }

        /// <summary>
        /// Returns true if the command will create a new ScriptCommand and false if the command is related to
        /// the last command that was created.
        /// </summary>
        public virtual bool CreatesCommand()
        {
            return true;
        }

        /// <summary>
        /// Should build and return an new ScriptCommand of the corresponding type.
        /// The parenthesis containing the command's parameters need to be present in the given command string.
        /// </summary>
        public virtual ScriptCommand Build(string line)
        {
            // A plain command built here does nothing of its own; subclasses return typed commands
            // instead.
            ScriptCommand command = new ScriptCommand();
            command.CommandString = line;
            return command;
        }

        /// <summary>
        /// Used to pass the last command that was set up as well as all associated condition and event commands
        /// to determine correct command bracket depth.
        /// </summary>
        public virtual ScriptCommand BuildWithCommands(List<ScriptCommand> commands, string line)
        {
            return Build(line);
        }

        /// <summary>
        /// Outer brackets, spaces, line breaks, the operator characters '|' and '&amp;', and commas
        /// are stripped first, then quotes. For example, ( "x") becomes x.
        /// </summary>
        private string FormatParameter(string parameter)
        {
            string paramString = parameter.Trim(new char[] { ')', '(', ' ', '\n', '\r', '|', '&', ',' });
            paramString = paramString.Trim(new char[] { '"' });
            return paramString;
        }

        /// <summary>
        /// Extracts the parameter from within nested brackets and returns the string within the index'th bracket.
        /// Example: For A("x"), the index of x would be 0.
        /// </summary>
        protected bool GetParameter(string line, int index, out string value)
        {
            // foundIndex counts top-level commas, depth counts nested brackets, and from marks the
            // opening delimiter of the wanted parameter.
            int foundIndex = 0;
            int depth = 0;
            int from = -1;
            value = string.Empty;

            // The scan starts at the first '(', so the keyword text before it is never read as a
            // parameter.
            int firstParen = line.IndexOf('(');
            bool foundQuote = false;
            while (firstParen >= 0)
            {
                // If this is the bracket for the target index, remember from which position it starts.
                if (foundIndex == index && from < 0)
                {
                    from = firstParen;
                }

                // Brackets and commas inside quotes are ignored, so A("a,b") yields a single
                // parameter, a,b.
                int nextParen = line.IndexOfAny(new char[] { '(', '"', ')', ',' }, firstParen + 1);
                if (nextParen >= 0)
                {
                    if (line[nextParen] == ')' && !foundQuote)
                    {
                        // If this isn't the unit we want to extract, se need to continue searching.
                        if (depth > 0)
                        {
                            depth--;
                        }
                        else
                        {
                            // If we have the initial closing bracket, then either return or fail.
                            if (foundIndex == index)
                            {
                                // The slice runs from just after the opening delimiter up to and
                                // including the closing ')'. FormatParameter then strips that
                                // bracket again.
                                value = FormatParameter(line.Substring(from + 1, nextParen - from));
                                return true;
                            }
                            // The outer bracket closed before reaching the wanted index, so the
                            // call asked for more parameters than the line has.
                            return false;
                        }
                    }
                    else if (line[nextParen] == ',' && !foundQuote)
                    {
                        if (depth == 0)
                        {
                            if (foundIndex == index)
                            {
                                // For A("x", 5) with index 1, from is the comma position, and the
                                // slice " 5)" formats to "5".
                                value = FormatParameter(line.Substring(from + 1, nextParen - from));
                                return true;
                            }
                            foundIndex++;
                        }
                    }
                    else if (line[nextParen] == '(' && !foundQuote)
                    {
                        // We're opening a new level, so increase the depth.
                        depth++;
                    }
                    else if (line[nextParen] == '"')
                    {
                        // If we find a quotation mark we skip past everything until the closing one is found.
                        foundQuote = !foundQuote;
                    }
                }

                firstParen = nextParen;
            }
            // This is reached when there is no '(' at all, or the line ends without a closing
            // bracket.
            return false;
        }

        /// <summary>
        /// Converts the bracket value from the given index to a bool.
        /// </summary>
        protected bool GetParameter(string line, int index, out bool value)
        {
            value = false;
            string textValue;
            bool success = GetParameter(line, index, out textValue);
            if (success)
            {
                // bool.TryParse accepts only true or false, ignoring case; any other text fails.
                success = bool.TryParse(textValue, out value);
            }
            return success;
        }

        /// <summary>
        /// Converts the bracket value from the given index to an int.
        /// </summary>
        protected bool GetParameter(string line, int index, out int value)
        {
            value = 0;
            string textValue;
            bool success = GetParameter(line, index, out textValue);
            if (success)
            {
                success = int.TryParse(textValue, out value);
            }
            return success;
        }

        /// <summary>
        /// Converts the bracket value from the given index to a float.
        /// </summary>
        protected bool GetParameter(string line, int index, out float value)
        {
            value = 0f;
            string textValue;
            bool success = GetParameter(line, index, out textValue);
            if (success)
            {
                // The trailing 'f' of a C#-style literal is stripped, so 2.5f parses as 2.5.
                textValue = textValue.Trim(new char[] { 'f' });
                // This parse uses the invariant culture, so the decimal separator is always '.'.
                success = float.TryParse(textValue, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            }
            return success;
        }

        /// <summary>
        /// Converts the bracket value from the given index to a Vector3, written as Vector3(x, y, z)
        /// or as x, y, z.
        /// </summary>
        protected bool GetParameter(string line, int index, out Vector3 value)
        {
            value = Vector3.zero;
            string textValue;
            bool success = GetParameter(line, index, out textValue);
            if (success)
            {
                string[] parts = textValue.Substring(textValue.IndexOf('(') + 1).Split(',');
                float x = 0f, y = 0f, z = 0f;
                success = parts.Length == 3
                    && float.TryParse(parts[0].Trim(new char[] { ' ', 'f' }), NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                    && float.TryParse(parts[1].Trim(new char[] { ' ', 'f' }), NumberStyles.Float, CultureInfo.InvariantCulture, out y)
                    && float.TryParse(parts[2].Trim(new char[] { ' ', 'f' }), NumberStyles.Float, CultureInfo.InvariantCulture, out z);
                value = new Vector3(x, y, z);
            }
            return success;
        }
    }
}
