using System;
using System.Collections.Generic;

namespace com.obrivia.ids
{
	/// <summary>
	/// Base of the voice recognizers (navigator, action): each one holds its commands in
	/// CommandList, in the order of its own command indexes, scores a heard sentence in
	/// EvaluateCommand and runs the best command in ExecuteCommand.
	/// </summary>
	[Serializable]
	public abstract class VoiceCommandRecognizer
	{
		public List<VoiceCommand> CommandList = new List<VoiceCommand>();

		/// <summary>
		/// Reads a CommandRecognizer node of the language file: its n-th child describes the
		/// n-th command (attributes name and description, child nodes the synonyms).
		/// </summary>
		public void Init(XMLNode node)
		{
			int i = 0;
			XMLNode child = node.GetNextNode();
			while (child != null && i < CommandList.Count)
			{
				if (child.IsElement())
				{
					VoiceCommand command = CommandList[i];
					command.Name = child.GetAttribute("name");
					command.Description = child.GetAttribute("description");
					command.Init(child);
					i++;
				}
				child = node.GetNextNode();
			}
		}

		/// <summary>
		/// Clears what an earlier evaluation left on the commands; the recognizers call it first
		/// and add their own scoring.
		/// </summary>
		public virtual float EvaluateCommand(WebEntryPoint w, List<VoiceWord> list)
		{
			foreach (VoiceCommand command in CommandList)
			{
				command.Reset();
			}
			return 0;
		}

		public abstract String ExecuteCommand(WebEntryPoint w);
	}
}
