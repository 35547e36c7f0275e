using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TorneVan;
using UnityEngine;

// The dialog trees as the dialog editor stores them on an InterActObject: nodes, links between them and variables.
// Event nodes: fieldIndex1 is the event type, fieldIndex2 the variable; logic nodes: fieldIndex1 the variable, fieldIndex2 the test.
static class Dialogs
{
	const dialognodetype Root = dialognodetype.ROOT, Say = dialognodetype.SPEAK, End = dialognodetype.END,
		Logic = dialognodetype.LOGIC, Choice = dialognodetype.USERCHOICE;

	// Tom: asks for a flower, counts visits, tells his mood once and rewards the flower with shells (items 3 to 9),
	// then takes it and Mya is so happy that she walks on her hands (notification 3).
	public static void Tom(InterActObject o)
	{
		new Tree(o, "visits", "mood")
			.N(1, Root).N(2, Logic, "2", f2: 6)
			.E(3, 6, "0").E(4, 8, "3").E(5, 8, "4").E(6, 8, "5").E(7, 8, "6").E(8, 8, "7").E(9, 8, "8").E(10, 8, "9")
			.N(11, Say, "TOM_THANKS", true).E(12, 11, "2").E(13, 7, "3").N(14, End)
			.E(20, 1, "1", 1).N(21, Logic, "1", f1: 1, f2: 2).N(22, Say, "TOM_HELLO", true).N(23, Say, "TOM_AGAIN", true)
			.N(30, Choice, "TOM_CHOICE_TASK", f1: 5).N(31, Choice, "TOM_CHOICE_CHAT", f1: 3, f2: 1).N(32, Choice, "TOM_CHOICE_BYE", true)
			.E(40, 3, "interact").E(41, 5, "0").E(42, 7, "1", wait: true).N(43, Say, "TOM_TASK", true).N(44, End)
			.N(50, Say, "MYA_CHAT").E(51, 0, "5", 2).E(52, 9, "1").E(53, 7, "2", wait: true).N(54, Say, "TOM_CHAT", true).N(55, End)
			.N(60, End)
			.To(1, 2).If(2, 3, 20).Chain(3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14).To(20, 21).If(21, 22, 23)
			.To(22, 30, 31, 32).To(23, 30, 31, 32).Chain(30, 40, 41, 42, 43, 44).Chain(31, 50, 51, 52, 53, 54, 55).To(32, 60);
	}

	// The flower: Mya's line, her pickup animation, then "Pickup" to the ItemPickup and item 2 into the inventory.
	public static void Flower(InterActObject o)
	{
		new Tree(o).N(1, Root).N(2, Say, "MYA_FLOWER").E(3, 3, "pickup").E(4, 4, "Pickup").E(5, 8, "2").N(6, End).Chain(1, 2, 3, 4, 5, 6);
	}

	// The elder: one line, then "EndTheGame" to his EndGame.
	public static void Elder(InterActObject o)
	{
		new Tree(o).N(1, Root).N(2, Say, "ELDER_END", true).E(3, 4, "EndTheGame").N(4, End).Chain(1, 2, 3, 4);
	}

	class Tree
	{
		readonly InterActObject _o;

		public Tree(InterActObject o, params string[] vars)
		{
			_o = o;
			o.nodeList = new List<DialogNode>();
			o.linkList = new List<DialogLink>();
			o.varList = new List<varMap>();
			for (int i = 0; i < vars.Length; i++) o.varList.Add(new varMap(vars[i], i + 1));
		}

		public Tree N(int id, dialognodetype type, string s = "", bool b = false, int f1 = 0, int f2 = 0)
		{
			_o.nodeList.Add(new DialogNode(id, type, new Vector2(id * 150f, 0f)) { string1 = s, bool1 = b, fieldIndex1 = f1, fieldIndex2 = f2 });
			return this;
		}

		public Tree E(int id, int type, string s, int variable = 0, bool wait = false)
		{
			return N(id, dialognodetype.EVENT, s, wait, type, variable);
		}

		// A link as the scene file holds it (made without the constructor, as when the scene is read).
		Tree Link(int from, int to, dialoglinktype type)
		{
			var l = (DialogLink)RuntimeHelpers.GetUninitializedObject(typeof(DialogLink));
			l.fromNode = _o.nodeList.Find(n => n.ID == from);
			l.toNode = _o.nodeList.Find(n => n.ID == to);
			l.fromnodeID = from;
			l.toNodeId = to;
			l.LinkID = _o.linkList.Count;
			l.linktype = type;
			_o.linkList.Add(l);
			return this;
		}

		public Tree To(int from, params int[] to)
		{
			foreach (int t in to) Link(from, t, dialoglinktype.NORMALLINK);
			return this;
		}

		public Tree If(int from, int yes, int no)
		{
			return Link(from, yes, dialoglinktype.TRUELINK).Link(from, no, dialoglinktype.FALSELINK);
		}

		public Tree Chain(params int[] ids)
		{
			for (int i = 1; i < ids.Length; i++) To(ids[i - 1], ids[i]);
			return this;
		}
	}
}
