/*
 * Holds the list of garage entities that the manager fills, searches and prunes.
 */
using System.Collections.Generic;

namespace HarborMaster
{
	public class CGarage
	{
		public List<CGarageEntity> entities = new List<CGarageEntity>();

		public CGarage()
		{
			Clear();
		}

		public void Clear()
		{
			entities = new List<CGarageEntity>();
		}
	}
}
