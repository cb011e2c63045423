using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ScriptCommand
{
	/// <summary>
	/// This is a lazily created singleton, registered in SingletonList so Destroy can remove it and
	/// reset it.
	/// </summary>
	public class ScriptBuilder:ISingleton
	{
		static ScriptBuilder _Instance;
		public static ScriptBuilder Instance
		{
			get
			{
				if(_Instance==null)
				{
					_Instance=new ScriptBuilder();
					SingletonList.Add(_Instance);
				}
				return _Instance;
			}
		}

		public List<ScriptSyntax> KnownCommands;
		public int CurrentBlockIndex=0;

		[HideInInspector]
		public bool HasError=false;
		
		public void Destroy()
		{
			SingletonList.Remove(_Instance);
			_Instance=null;
		}

		/// <summary>
		/// One instance of each keyword of the script language, by class name, so that Else is
		/// tried before ElseIf, which reads a second token that a bare else does not have.
		/// </summary>
		void PopulateKnownCommands()
		{
			KnownCommands=new List<ScriptSyntax>();
			foreach(Type type in typeof(ScriptSyntax).Assembly.GetTypes()
				.Where(t => t.IsSubclassOf(typeof(ScriptSyntax)) && t!=typeof(BlockSyntax)).OrderBy(t => t.Name))
			{
				KnownCommands.Add(ScriptableObject.CreateInstance(type) as ScriptSyntax);
			}
		}

		/// <summary>
		/// This finds the earliest block keyword from index, builds the block from there, and jumps
		/// past its closing brace. Text between blocks is not parsed.
		/// </summary>
		List<CommandBlock> ParseBlock(string text, int startingIndex)
		{
			CurrentBlockIndex=0;

			List<CommandBlock> blocks=new List<CommandBlock>();

			List<BlockSyntax> BlockCommands=new List<BlockSyntax>();
			List<int> BlockIndexes=new List<int>();

			for(int i=0;i<KnownCommands.Count;i++)
			{
				if(KnownCommands[i] is BlockSyntax)
				{
					BlockCommands.Add(KnownCommands[i] as BlockSyntax);
					BlockIndexes.Add(-1);
				}
			}

			int index=startingIndex;
			for(;index<text.Length;)
			{
				//Finds Block Syntax Commands (if, while, for)
				for(int b=0;b<BlockCommands.Count;b++)
				{
					// This is a plain substring search, so a keyword that appears inside a name or
					// string is also taken as a match.
					BlockIndexes[b]=text.IndexOf(BlockCommands[b].Keyword(), index);
				}
				int newIndex=-1;
				int newIndexMin=-1;
				for(int b=0;b<BlockCommands.Count;b++)
				{
					if(BlockIndexes[b]>=0)
					{
						if(newIndexMin<0 || BlockIndexes[b]<newIndexMin)
						{
							newIndexMin=BlockIndexes[b];
							newIndex=b;
						}
					}
				}
				
				//If something was found
				//we find the most beign that is the first find
				if(newIndex>=0)
				{
					CommandBlock block=BlockCommands[newIndex].Build(text.Substring(newIndexMin)) as CommandBlock;

					blocks.Add(block);
					// BlockIndex numbers the top-level blocks in order. It indexes per-block state
					// such as Breaks and replacement names.
					block.BlockIndex=CurrentBlockIndex++;
					index=newIndexMin+block.FinalScriptIndex;
				}
				else
				{
					break;
				}
			}
			
			return blocks;
		}
		
		public List<CommandBlock> BuildScript(string script, List<ScriptSyntax> knownCommands=null)
		{
			HasError = false;
			if(knownCommands!=null)
			{
                KnownCommands = knownCommands;
			}
			else
			{
				PopulateKnownCommands();
			}

			string strippedScript=Utils.StripText(script);

			List<CommandBlock> blocks=ParseBlock(strippedScript, 0);

			// A script with no blocks counts as an error.
			HasError |= blocks.Count == 0;
			return blocks;
		}
	}
}
