/*
 * Records one visit to another player's harbor: the friend, the producers that can be helped, and
 * the help actions done.
 */
using System.Collections.Generic;

namespace HarborMaster
{
	public class CVisitData
	{
		public Friend					visitedPlayer;
		public List<CForeignHarborProducer>	helpProducers = new List<CForeignHarborProducer>();
		public int	 					numHelpActionsDone;
	}
}
