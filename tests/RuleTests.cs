using UnityEngine;
using Xunit;

public class GameMgrFlagTests : EngineTest
{
	[Fact]
	public void FlagsSetClearAndStayInsideTheirIndexRange()
	{
		GameMgr mgr = null;
		Load(() => mgr = new GameObject("GameMgr").AddComponent<GameMgr>());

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

public class TelePortTargetTests : EngineTest
{
	[Fact]
	public void PlayerEnteringTheTriggerEnablesTheSphereOfItsTarget()
	{
		MapSphere sphere = null;
		GameObject player = null;
		Load(() =>
		{
			new GameObject("GameMgr").AddComponent<GameMgr>();
			sphere = new GameObject("sphere").AddComponent<MapSphere>();
			sphere.Target = MapSphere.MapTarget.LionShores;
			var marker = new GameObject("Marker");
			marker.AddComponent<MeshRenderer>();
			marker.transform.parent = sphere.transform;
			var target = new GameObject("ShoreTarget").AddComponent<TelePortTarget>();
			target.Target = MapSphere.MapTarget.LionShores;
			target.transform.position = new Vector3(10f, 0f, 5f);
			player = new GameObject("Player");
			player.tag = "Player";
			player.AddComponent<BoxCollider>();
		});

		Run(0.1f);
		Assert.Equal(new Vector3(10f, 0f, 5f), sphere.TargetPos);
		Assert.False(sphere.IsEnabled);

		player.transform.position = new Vector3(10f, 0f, 5f);
		Run(0.1f);
		Assert.True(sphere.IsEnabled);
		Assert.Equal(1, PlayerPrefs.GetInt(GameMgr.Inst.gamename + "_ShoreTarget_teleport"));
	}
}
