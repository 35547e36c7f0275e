/*
 * Loads a scene holding only a GameMgr and checks its event flags. Indices from 0 to EventMaxIndex
 * (30) set and clear independently, out-of-range indices are ignored, and the stored int keeps
 * only bit 30.
 */
using UnityEngine;
using Xunit;

public class GameMgrFlagTests : EngineTest
{
	[Fact]
	public void FlagsSetClearAndStayInsideTheirIndexRange()
	{
		GameMgr mgr = null;
		Engine.RegisterScene("test", () => mgr = new GameObject("GameMgr").AddComponent<GameMgr>());
		Engine.LoadScene("test");

		mgr.EnableBit(0);
		mgr.EnableBit(GameMgr.EventMaxIndex);
		Assert.True(mgr.IsEnabled(0));
		Assert.True(mgr.IsEnabled(30));
		Assert.False(mgr.IsEnabled(1));

		mgr.DisableBit(0);
		Assert.False(mgr.IsEnabled(0));
		Assert.True(mgr.IsEnabled(30));

		mgr.EnableBit(-1);
		mgr.EnableBit(31);
		Assert.False(mgr.IsEnabled(-1));
		Assert.False(mgr.IsEnabled(31));
		Assert.Equal(1 << 30, PlayerPrefs.GetInt(mgr.gamename + "_events0"));
	}
}
