/*
 * Parses a spawn XML through SpawnData and checks each point's nights and waves: count, swarm
 * pattern, and delays turned from seconds into game loops.
 */
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SpawnDataTests
{
	public SpawnDataTests()
	{
		// xUnit creates a new instance for every test, so the shared engine state is reset before
		// each one.
		PlayerLoop.Reset();
	}

	/// <summary>
	/// North lists night 1 before night 0, and its second wave names a pattern that no prefab has;
	/// South's wave names no pattern at all.
	/// </summary>
	const string C_XML =
		"<SpawnData>" +
		"  <SpawnPoint name=\"North\">" +
		"    <SpawnNight index=\"1\">" +
		"      <SpawnWave count=\"3\" waveDelay=\"2\" swarmPattern=\"ants\" spawnDelay=\"0.5\"/>" +
		"    </SpawnNight>" +
		"    <SpawnNight index=\"0\">" +
		"      <SpawnWave count=\"5\" waveDelay=\"1.5\" swarmPattern=\"ants\"/>" +
		"      <SpawnWave count=\"1\" swarmPattern=\"unknown\"/>" +
		"    </SpawnNight>" +
		"  </SpawnPoint>" +
		"  <SpawnPoint name=\"South\">" +
		"    <SpawnNight index=\"0\">" +
		"      <SpawnWave count=\"8\" waveDelay=\"0.25\" spawnDelay=\"1\"/>" +
		"    </SpawnNight>" +
		"  </SpawnPoint>" +
		"</SpawnData>";

	[Fact]
	public void WavesAndNightsComeOutAsWritten()
	{
		GameObjects.CreateGameSystem();
		// Gives pattern "ants" its own spawn delay of 0.25 s, which is used by waves that set
		// none; it is registered before UnitSystem is initialized and the XML is parsed.
		PlayerLoop.RegisterPrefab("Prefabs/SwarmPatterns/Ants", () =>
		{
			GameObject go = new GameObject("Ants");
			SwarmPattern pattern = go.AddComponent<SwarmPattern>();
			pattern.m_id = "ants";
			pattern.m_spawnDelay = (FixedPoint)0.25f;
			return go;
		});
		GameObjects.Create<UnitSystem>().Initialize();

		SpawnData data = new SpawnData(new TextAsset(C_XML));

		Assert.Equal(2, data.spawnPoints.Count);
		SpawnPointData north = data.spawnPoints[0];
		Assert.Equal("North", north.name);
		Assert.Equal(2, north.spawnNights.Count);

		// nights go by their index, not by their order in the file
		SpawnWave first = north.spawnNights[0].m_waves[0];
		Assert.Equal(2, north.spawnNights[0].m_waves.Count);
		Assert.Equal(5, first.m_count);
		Assert.Equal(24, first.m_waveDelayLoops); // 1.5 s at 16 loops a second
		Assert.Equal("ants", first.m_swarmPattern);
		Assert.Equal(4, first.m_spawnDelayLoops); // the pattern's own spawn delay, 0.25 s

		SpawnWave unknown = north.spawnNights[0].m_waves[1];
		Assert.Equal(1, unknown.m_count);
		// With no waveDelay and an unknown pattern, both delays come out 0.
		Assert.Equal(0, unknown.m_waveDelayLoops);
		Assert.Equal(0, unknown.m_spawnDelayLoops);

		SpawnWave second = Assert.Single(north.spawnNights[1].m_waves);
		Assert.Equal(3, second.m_count);
		// 2 s at 16 loops a second gives 32, and 0.5 s gives 8.
		Assert.Equal(32, second.m_waveDelayLoops);
		Assert.Equal(8, second.m_spawnDelayLoops); // the file's spawn delay wins over the pattern's

		SpawnPointData south = data.spawnPoints[1];
		Assert.Equal("South", south.name);
		SpawnWave southWave = Assert.Single(Assert.Single(south.spawnNights).m_waves);
		Assert.Equal(8, southWave.m_count);
		// 0.25 s gives 4 loops and 1 s gives 16; with no swarmPattern attribute the pattern is an
		// empty string.
		Assert.Equal(4, southWave.m_waveDelayLoops);
		Assert.Equal(16, southWave.m_spawnDelayLoops);
		Assert.Equal(string.Empty, southWave.m_swarmPattern);
	}
}
