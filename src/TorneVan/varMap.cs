/*
 * A named integer variable with an ID; its value starts at zero.
 */
namespace TorneVan
{
	[System.Serializable]
	public class varMap
	{
		public string vName;
		public int value;
		public int ID;
		public varMap (string name, int id)
		{
			vName = name;
			value = 0;
			ID = id;
		}

	}
}
