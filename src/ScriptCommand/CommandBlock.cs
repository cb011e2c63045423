/*
 * A block of child commands with an optional condition tree. CreateBlock splits the text inside
 * the braces into statements through BuildCommands, and CreateScriptCommand gives each statement
 * to the first known syntax that claims it. Execute runs the children in order, possibly across
 * many calls, and shares skip and break state with ScriptParser.Instance.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

namespace ScriptCommand
{
	public class CommandBlock : ScriptCommand
	{
		protected List<ScriptCommand> Commands=new List<ScriptCommand>();
		public ArgumentBlock ConditionTree;

		public bool IsActiveRootBlock;
		/// <summary>
		/// Offset just past this block's closing '}' in the text given to CreateBlock;
		/// ScriptBuilder moves past the block by this amount.
		/// </summary>
		public int FinalScriptIndex;

		/// <summary>
		/// Index of the next child to run. It survives between Execute calls, so a child that did
		/// not set ParseNext runs again.
		/// </summary>
		public int InstructionIndex;
		/// <summary>
		/// True at the start of each pass, so the condition is checked once per pass, not once per
		/// child.
		/// </summary>
		bool NeedEvaluate;
		
		public CommandBlock():base()
		{}

		public virtual bool Loops()
		{
			return false;
		}
		public virtual void OnBlockEnd()
		{}

		protected void CreateBlock(string line)
		{
            NeedEvaluate = true;
			IsActiveRootBlock=false;
            InstructionIndex=0;

			int at = line.IndexOf('{')+1;

			int finalScriptIndex=-1;
			int from=at;

			List<int> openCurlyIndex=new List<int>();
			for(;;)
			{
				int open=line.IndexOf('{', from);
				int close=line.IndexOf('}', from);
				// A '{' before the next '}' opens a nested block; only the first level flushes the
				// statements before it.
				if(open>=0 && (open<close || close==-1))
				{
					openCurlyIndex.Add(open);

					if(openCurlyIndex.Count==1)
					{
						BuildCommands(line, from, open);
					}
					from=open+1;
				}
				else if(close>=0 && (close<open || open==-1))
				{ 
					if(openCurlyIndex.Count==0)
					{
						BuildCommands(line, from, close);
						finalScriptIndex=close;
						break;
					}
					else if(openCurlyIndex.Count==1)
					{
						int ini=openCurlyIndex[openCurlyIndex.Count-1];
						string recursive=line.Substring(ini, close-ini+1);

						// The nested text goes to the last child when that child is a block with
						// no children yet; otherwise it becomes the body of a new if(true).
						CommandBlock cb=(Commands.Count>0 ? Commands[Commands.Count-1] as CommandBlock : null);
						if(cb is CommandBlock && cb.Commands.Count==0)
						{
							cb.CreateBlock(recursive);
						}
						else
						{
							//IF(true)
							BuildCommands("if(true)", 0, 8);
							(Commands[Commands.Count-1] as CommandBlock).CreateBlock(recursive);
						}
					}
					openCurlyIndex.RemoveAt(openCurlyIndex.Count-1);
					from=close+1;
				}
				else
				{
					break;
				}
			}
			
			if(finalScriptIndex>=0)
			{
				FinalScriptIndex=finalScriptIndex+1;
			}
		}

		/// <summary>
		/// Tries syntaxes in KnownCommands order and stops at the first whose IsKeyword accepts the
		/// tokens. Returns false and sets HasError when none matches, or when a command-making
		/// syntax builds nothing; with createErrorCommand, sc is then a plain ScriptCommand whose
		/// Execute only sets ParseNext.
		/// </summary>
		public static bool CreateScriptCommand(List<ScriptCommand> Commands, string command, out ScriptCommand sc, bool createErrorCommand=true)
		{
			sc=null;			
			string[] tokens=command.Split(new char[]{'(',')',',',' '});

			for(int i=0;i<ScriptBuilder.Instance.KnownCommands.Count;i++)
			{
				if(ScriptBuilder.Instance.KnownCommands[i].IsKeyword(ref tokens))
				{
					if(ScriptBuilder.Instance.KnownCommands[i].RequireCommands())
					{
						sc=ScriptBuilder.Instance.KnownCommands[i].BuildWithCommands(Commands, command);
					}
					else
					{
						sc=ScriptBuilder.Instance.KnownCommands[i].Build(command);
					}
					if(sc==null && ScriptBuilder.Instance.KnownCommands[i].CreatesCommand())
					{
						ScriptBuilder.Instance.HasError=true;
						if(createErrorCommand)
						{
							sc=new ScriptCommand();
							sc.CommandString=command;
						}
						return false;
					}
					
					if(sc!=null)
					{
						sc.BlockIndex=ScriptBuilder.Instance.CurrentBlockIndex;
					}
					return true;
				}
			}
			ScriptBuilder.Instance.HasError=true;
			if(createErrorCommand)
			{
				sc=new ScriptCommand();
				sc.CommandString=command;
			}
			return false;
		}

		/// <summary>
		/// Splits on ';', '{' and '}', then rejoins pieces that a quoted string was split across: a
		/// piece with one quote absorbs later pieces, with their delimiters, up to the next piece
		/// with one quote. Say("a;b") is rebuilt from Say("a and b").
		/// </summary>
		void BuildCommands(string text, int startIndex, int endIndex)
		{
			char[] delimiters = {';', '}', '{'};
			string[] pieces = text.Substring(startIndex, endIndex - startIndex).Split(delimiters);
			int origin = startIndex;
			for(int i=0; i<pieces.Length; i++)
			{			
				if(pieces[i] != null)
				{
					origin = text.IndexOfAny(delimiters, origin+1);
					int quoteCount = pieces[i].Count<char>(
						(char x) => {
							return x=='\"';	
						});
					
					if(quoteCount == 1)
					{
						for(int j=i+1; j<pieces.Length; j++)
						{					
							char c=text[origin];
							origin = text.IndexOfAny(delimiters, origin+1);
							int check = pieces[j].Count<char>(
								(char x) => {
									return x=='\"';	
								});
							pieces[i] += c + pieces[j];
							pieces[j] = null;
							if(check == 1)
							{
								i=j;
								break;
							}
						}
					}
				}
			}
			for(int m=0; m<pieces.Length; m++)
			{				
				if(pieces[m] != null)
				{
					pieces[m]=pieces[m].Trim ();
					if(!string.IsNullOrEmpty(pieces[m]))
					{
						ScriptCommand sc;
						CreateScriptCommand(Commands, pieces[m], out sc);
						if(sc!=null)
						{
							Commands.Add(sc);
						}
					}
				}
			}
		}

		protected virtual bool Evaluate()
		{
			if(ConditionTree == null)
			{
				return true;
			}
			
			return ConditionTree.Evaluate();
		}

		public override bool Execute()
		{
			while(true)
			{
				if(NeedEvaluate)
				{
					if(Evaluate()==false)
					{
						// A false condition ends the block without running its children.
						ParseNext=true;
						return true;
					}
					NeedEvaluate=false;
				}
				
				if(InstructionIndex>=Commands.Count)
				{
					NeedEvaluate=true;
					InstructionIndex=0;

					OnBlockEnd();
					// A looping block starts a new pass, which re-evaluates its condition.
					if(Loops())
					{
						continue;
					}

					ParseNext=true;
					return true;
				}
				else
				{
					if(ScriptParser.Instance.SkipNextCommand)
					{
						// A skipped else if that has an else of its own passes the skip on, so a
						// true branch skips the rest of its chain.
						IfCommand skipped=Commands[InstructionIndex] as IfCommand;
						ScriptParser.Instance.SkipNextCommand=skipped!=null && skipped.HasElse;
						InstructionIndex++;
						if(InstructionIndex>=Commands.Count || ScriptParser.Instance.SkipNextCommand)
						{
							continue;
						}
					}
					
					ScriptCommand sc=Commands[InstructionIndex];

					if(ScriptParser.Instance.DebugTrace)
					{
					}
					
					sc.Execute();
					// Without ParseNext, the same child runs again in this loop unless a break
					// returns first.
					if(sc.ParseNext)
					{
						sc.ParseNext=false;
						InstructionIndex++;
					}
					
					// A break returns at once and keeps InstructionIndex, so the next call resumes
					// here.
					if(ScriptParser.Instance.Breaks[BlockIndex])
					{
						return true;
					}
				}
			}
		}
	}
}
