/*
 * Turns a condition string into a tree and evaluates it. Generate strips spaces outside quotes and
 * swaps each call that a known syntax accepts, such as "IsDead(a)", for a "$n" token that indexes
 * a list of built commands. CreateBlock then makes each token a leaf, each parenthesized group a
 * child built recursively, and each "&&" or "||" an operator between neighbours. Leaves run their
 * commands on every Evaluate call.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ScriptCommand
{
    public class ArgumentBlock
    {
        /// <summary>
        /// Inverts this node's result; it is set from a "!" just before the operand or group.
        /// </summary>
        public bool                        Negative;
        public ScriptCommand               Command;
        /// <summary>
        /// Used by inner nodes only: Operators[i-1] joins Operands[i-1] and Operands[i]. Leaves
        /// leave both null and use Command.
        /// </summary>
        public List<ArgumentBlock>         Operands;
        public List<ArgumentOperator>      Operators;

		public ArgumentBlock()
		{}

		/// <summary>
		/// Characters that can end a command name or a "$n" index; they mark where a call's name
		/// starts and where an index's digits stop.
		/// </summary>
		static char[] separators={' ', '(', ')', '{', '}', ',', '.', '|', '&', '\n', '\r'};
        static char[] operatorseparators = { '$', ')', '(', '!'};

		public static ArgumentBlock Generate(string line)
		{
            string cleanString = string.Copy(line).Trim(new char[] { ' ', '\n', '\r' });
            cleanString = TrimSpaces(cleanString);

            List<ScriptCommand> Commands=new List<ScriptCommand>();
			for(int i=1;i<cleanString.Length-1;i++)
			{
				if(cleanString[i]=='(')
				{
					// The call's text runs to the first ')' after its '('.
					int end=cleanString.IndexOf(')', i+1);
					if(end>0)
					{
						int start=i-1;
                        for (; cleanString[start] == ' '; start--)
                        {}
						// Walks back to the separator before the call's name; if there is none,
						// LastIndexOfAny gives -1 and start becomes 1. For "(IsDead(a)&&b)", the
						// '(' at 7 gives start 1 and test "IsDead(a)", and the text becomes
						// "($0&&b)".
						start=cleanString.LastIndexOfAny(separators, start);
						start=Mathf.Max(0,start)+1;

                        string test = cleanString.Substring(start, end - start + 1);
                        // '!' is not a separator, so a negation sits at the front of test; it is
                        // stripped here and written back before the "$" token.
                        bool inverted=test[0]=='!';
                        if (inverted)
                        {
                            test = test.Substring(1);
                        }
                        // A '(' right after a separator or "!" opens a grouping, not a call, and
                        // is left for CreateBlock.
                        if (test[0] != '(')
                        {
                            ScriptCommand sc;
                            if (CommandBlock.CreateScriptCommand(null, test, out sc, false))
                            {
                                cleanString = cleanString.Substring(0, start) + (!inverted ? string.Empty : "!") + "$" + Commands.Count + cleanString.Substring(end + 1);
                                Commands.Add(sc);
                                i = start;
                            }
						}
					}
				}
			}

            ArgumentBlock ab = CreateBlock(cleanString, Commands);

			return ab;
		}

        /// <summary>
        /// Removes spaces outside double-quoted runs and keeps quoted text as it is; quotes are
        /// expected in pairs. a &amp;&amp; Say("x y") becomes a&amp;&amp;Say("x y").
        /// </summary>
        static string TrimSpaces(string src)
        {
            string result = string.Empty;
            int begin = 0;
            int after = 0;
            while (begin < src.Length)
            {
                begin = src.IndexOf('"', begin);
                if (begin >= 0)
                {
                    result += src.Substring(after, begin - after).Replace(" ", string.Empty);
                    after = begin;
                    begin = src.IndexOf('"', begin + 1);
                    result += src.Substring(after, begin - after);
                    after = begin;
                    begin++;
                }
                else
                {
                    result += src.Substring(after);
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the digits after the '$' at tagIndex up to the next separator, so the token must
        /// be followed by one, such as a group's closing ')'.
        /// </summary>
        static ScriptCommand GetCommandParameter(string line, int tagIndex, List<ScriptCommand> convertedCommands)
        {
            int sTag = tagIndex + 1;
            int eTag = line.IndexOfAny(separators, sTag);
            string tag = line.Substring(sTag, eTag - sTag);
            int taggedIndex = int.Parse(tag);
            return convertedCommands[taggedIndex];
        }

        static ArgumentBlock CreateBlock(string line, List<ScriptCommand> convertedCommands)
        {
            ArgumentBlock ab = new ArgumentBlock();

            // When the first separator is the last character, the text is a lone "$n" before it,
            // and the node becomes a leaf.
            if (line.IndexOfAny(separators) == line.Length-1)
            {
                //Is an command
                ab.Command = GetCommandParameter(line, line.IndexOf('$'), convertedCommands);
            }
            else
            {
                ab.Operands = new List<ArgumentBlock>();
                ab.Operators = new List<ArgumentOperator>();
                bool negative = false;
                int sIndex = 1;
                for (int i = sIndex; i < line.Length; i++)
                {
                    if (line[i] == '!')
                    {
                        negative = true;
                    }
                    else if (line[i] == '$')
                    {
                        ArgumentBlock a = new ArgumentBlock();
                        a.Command = GetCommandParameter(line, i, convertedCommands);
                        a.Negative = negative;
                        negative = false;
                        ab.Operands.Add(a);
                        // Moves to the last digit of the index, so the loop's i++ lands on the
                        // separator after it.
                        i = line.IndexOfAny(separators, i) - 1;
                    }
                    else if (line[i] == '(')
                    {
                        //find the next )
                        int iEnd = i + 1;
                        // Counts nested '(' still open, so only the ')' that matches this group
                        // ends it. In "(($0||$1)&&$2)" the '(' at 1 pairs with the ')' at 8.
                        int lastEnd = 0;
                        for (; iEnd < line.Length; iEnd++)
                        {
                            if (line[iEnd] == '(')
                            {
                                lastEnd += 1;
                            }
                            else if (line[iEnd] == ')')
                            {
                                if (lastEnd == 0)
                                {
                                    string newBlockString = line.Substring(i, iEnd - i + 1);

                                    ArgumentBlock a = CreateBlock(newBlockString, convertedCommands);
                                    a.Negative = negative;
                                    negative = false;
                                    ab.Operands.Add(a);
                                    i = iEnd;
                                    break;
                                }
                                lastEnd -= 1;
                            }
                        }
                    }
                    else
                    {
                        // Any other character starts an operator: the text up to the next '$',
                        // '(', ')' or '!' is read, and anything GetOperatorType maps to None, such
                        // as a closing ')', adds nothing.
                        int k = line.IndexOfAny(operatorseparators, i);
                        if(k < 0) Debug.Break();
                        string temp = line.Substring(i, k - i).Trim(new char[] { ' ' });
                        ArgumentOperator op = GetOperatorType(temp);
                        if (op != ArgumentOperator.None)
                        {
                            i = k - 1;
                            ab.Operators.Add(op);
                        }
                    }
                }
            }
			return ab;
		}

        public static ArgumentOperator GetOperatorType(string op)
        {
            if (op == "||" || op == "|")
            {
                return ArgumentOperator.Or;
            }
            else if (op == "&&" || op == "&")
            {
                return ArgumentOperator.And;
            }
            return ArgumentOperator.None;
        }

		/// <summary>
		/// Evaluates left to right with &amp;&amp; binding tighter than ||, so "a&amp;&amp;b||c" acts
		/// as "(a&amp;&amp;b)||c" and "a||b&amp;&amp;c" as "a||(b&amp;&amp;c)". Skipped operands' commands
		/// are not run, and stopping early still applies Negative.
		/// </summary>
		public bool Evaluate()
		{
			if(Command != null)
			{
				bool result=Command.Execute();
				if(Negative)
				{
					result=!result;
				}
				return result;
			}
			
			// An inner node with no operands, as from "()", is true, and Negative is not applied
			// to it.
			if(Operands.Count==0)
			{
				return true;
			}
            
			bool finalResult=Operands[0].Evaluate();

			for(int i=1;i<Operands.Count;i++)
			{
                // After a false result, an And operand is skipped, so false carries on to the next
                // Or, which then evaluates its right side. After a true result, an Or returns at
                // once.
                if (Operators[i - 1] == ArgumentOperator.And && !finalResult)
				{
					continue;
				}
				
				//OR
                if (Operators[i - 1] == ArgumentOperator.Or)
				{
					//If we have proven is true, we can return
					if(finalResult)
					{
						return (Negative ? false : true);
					}
				}
				finalResult=Operands[i].Evaluate();
			}
			
			if(Negative)
			{
				finalResult=!finalResult;
			}
			return finalResult;
		}
    }
}
