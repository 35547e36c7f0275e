/*
 * A serializable directed link between two dialog nodes. It keeps both node references and their
 * IDs, its own ID, and its kind: normal, true or false.
 */
using UnityEngine;
namespace TorneVan
{
	[System.Serializable]
	public class DialogLink
	{
		public DialogNode fromNode;
		public DialogNode toNode;
		public int fromnodeID;
		public int toNodeId;
		public int LinkID;
		public dialoglinktype linktype;

		public DialogLink (DialogNode from, DialogNode to, int id, dialoglinktype lt)
		{
			fromNode = from;
			toNode = to;
			fromnodeID = from.ID;
			toNodeId = to.ID;
			LinkID = id;
			Debug.Log("created dialoglinkdone TYPE  " + lt.ToString());
			linktype = lt;
		}
	}
}
