/*
 * Kinds of dialog node and link, both numbered from 1.
 */
namespace TorneVan
{
	public enum dialognodetype
	{
	SPEAK = 1,
	EVENT,
	END,
	LOGIC,
	USERCHOICE,
	BASE,
	ROOT
	}

	public enum dialoglinktype
	{
		NORMALLINK = 1,
		TRUELINK = 2,
		FALSELINK = 3
	}
}
