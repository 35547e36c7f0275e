/*
 * Pairs an integer ID with a line of text.
 */
using UnityEngine;
namespace TorneVan
{
	public class DialogPlayerEntry
	{
		public int ID;
		public string text;

		public DialogPlayerEntry (int id, string msg)
		{
			ID = id;
			text = msg;
		}
	}
}
