/*
 * Builds a StrategicAI for each active AI faction in a match, then runs them one after another
 * through an enumerator.
 */
using System.Collections.Generic;
using JALNERO.Database;

namespace JALNERO.Core.Campaign.AI
{
	public class StrategicAIManager
	{
		private Match match;
		public List<StrategicAI> strategicAIs;
		
		public enum Priority
		{
			Resources,
			MilitaryBuild
		}
		
		public StrategicAIManager(Match match)
		{
			this.match = match;

			strategicAIs = new List<StrategicAI>();

			for (var i = 0; i < match.state.factionStates.factionDataCollection.factions.Count; i++)
			{
				// An AI is constructed for every faction, then kept only if that faction is both
				// AI-controlled and active.
				StrategicAI newAI = new StrategicAI(match.state.factionStates.factionDataCollection.factions[i], match.state);
				if (match.state.factionStates.factionDataCollection.factions[i].isAi && match.state.factionStates.factionDataCollection.factions[i].active)
				{
					strategicAIs.Add(newAI);
				}
			}
		}
		
		public System.Collections.IEnumerator solveAll()
		{
			for (var i = 0; i < strategicAIs.Count; i++)
			{
				// Yields each AI's solve() result in list order, so whoever steps the enumerator
				// advances one AI per step.
				yield return this.strategicAIs[i].solve();
			}
		}
	}
}
