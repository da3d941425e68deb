/*
 * Holds a character id and the fun facts known for it, and prints both as one line: the id
 * followed by each fact, separated by spaces.
 */
using System;
using System.Collections.Generic;

public class CharacterInfoDataBasedOnTask
{
		public string characterId;
		public List<string> funfactsKnown;

		public CharacterInfoDataBasedOnTask(string characterId)
		{
				this.characterId = characterId;
				this.funfactsKnown = new List<string>();
		}

		public override string ToString()
		{
				String result = string.Format("[CharacterInfoDataBasedOnTask] id:{0}", this.characterId);

				for(int i=0; i<this.funfactsKnown.Count; i++)
				{
						result = result + " " + this.funfactsKnown[i];
				}

				return result;
		}
}
