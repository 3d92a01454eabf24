using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

[Collection("Engine")]
public class LevelTests
{
	readonly ITestOutputHelper m_out;

	public LevelTests(ITestOutputHelper output)
	{
		m_out = output;
	}

	string State()
	{
		GameSystem gs = GameSystem.Get();
		UnitSystem us = UnitSystem.Get();
		Player p = Player.Get();
		string s = "t=" + System.DateTime.Now.ToString("mm:ss") + " inflight=" + PlayerLoop.RequestsInFlight + " scene=" + SceneManager.GetActiveScene().name + " loaded=" + gs.m_levelLoaded + " day=" + gs.m_currentDay + " isDay=" + gs.m_isDay + " loop=" + gs.m_gameLoop;
		if (p.m_resources != null)
		{
			s += " gold=" + p.m_resources.gold + " workers=" + p.m_resources.workers + " spice=" + p.m_resources.upgradium;
		}
		if (us.m_cakeUnit)
		{
			s += " cake=" + us.m_cakeUnit.m_currentHP + "@" + us.m_cakeUnit.m_gridPosition;
		}
		s += " structs=" + us.m_activeStructureUnits.Count + " enemies=" + us.m_activeEnemyUnits.Count + " chunks=" + us.m_activeCakeChunks.Count + " spiceUnits=" + us.m_activeSpiceUnits.Count + " proj=" + us.m_activeProjectileUnits.Count + " birds=" + us.m_activeCakeRetrievalWorkers.Count;
		s += " vic=" + gs.m_victoryLevel + " vdPanel=" + UISystem.Get().m_victoryDefeatPanel.GetVisibleInHierarchy();
		if (PlayerLoop.LastException != null)
		{
			s += " EXC=" + PlayerLoop.LastException;
		}
		return s;
	}

	[Fact]
	public void Probe()
	{
		using (GameRun game = new GameRun())
		{
			game.Run("frames 90", "click m_playButton", "frames 120", "click Level02", "frames 5", "click m_mapNodePopupPanel.m_playResumeButton", "frames 120");
			m_out.WriteLine(State());
			m_out.WriteLine("objects=" + Object.FindObjectsOfType(typeof(GameObject)).Length + " components=" + Object.FindObjectsOfType(typeof(Component)).Length);
			System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
			game.Run("frames 60");
			m_out.WriteLine("60 frames ms=" + sw.ElapsedMilliseconds);
			foreach (System.Action a in new System.Action[] { () => UISystem.Get().FrameUpdate(), () => UnitSystem.Get().FrameUpdate(), () => Level.Get().FrameUpdate(), () => Player.Get().FrameUpdate(), () => Grid.Get().FrameUpdate(), () => AudioEngine.Get().FrameUpdate(), () => DataQuerySystem.Get().FrameUpdate(),
				() => typeof(GameSystem).GetMethod("FixedUpdate", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(GameSystem.Get(), null), () => PlayerLoop.RunFrame() })
			{
				sw.Restart();
				for (int k = 0; k < 60; k++) a();
				m_out.WriteLine("ms=" + sw.ElapsedMilliseconds);
			}
			System.Collections.Generic.Dictionary<string, long> times = new System.Collections.Generic.Dictionary<string, long>();
			foreach (MonoBehaviour mb in Object.FindObjectsOfType(typeof(MonoBehaviour)))
			{
				foreach (string m in new[] { "Update", "LateUpdate", "FixedUpdate" })
				{
					System.Reflection.MethodInfo mi = mb.GetType().GetMethod(m, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
					if (mi == null || mi.GetParameters().Length > 0) continue;
					sw.Restart();
					for (int k = 0; k < 10; k++) mi.Invoke(mb, null);
					string key = mb.GetType().Name + "." + m;
					times[key] = (times.ContainsKey(key) ? times[key] : 0) + sw.ElapsedTicks;
				}
			}
			System.Reflection.MethodInfo up = typeof(GameSystem).GetMethod("Update", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			for (int k = 0; k < 5; k++) { sw.Restart(); up.Invoke(GameSystem.Get(), null); m_out.WriteLine("gsupdate ms=" + sw.ElapsedMilliseconds); }
			for (int k = 0; k < 5; k++) { sw.Restart(); UISystem.Get().FrameUpdate(); m_out.WriteLine("ui ms=" + sw.ElapsedMilliseconds); }
			for (int k = 0; k < 5; k++) { sw.Restart(); GameSystem.Get().m_fpsCounter.FrameUpdate(); AudioEngine.Get().FrameUpdate(); m_out.WriteLine("fa ms=" + sw.ElapsedMilliseconds); }
			System.Type pl = typeof(PlayerLoop);
			foreach (string f in new[] { "s_gameObjects", "s_coroutines", "s_toStart", "s_delayedDestroys", "s_deferred" })
			{
				System.Collections.ICollection c = (System.Collections.ICollection)pl.GetField(f, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
				m_out.WriteLine(f + " count=" + c.Count);
			}
			foreach (string m in new[] { "RunStarts", "ProcessDestroys" })
			{
				System.Reflection.MethodInfo mi = pl.GetMethod(m, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
				sw.Restart(); for (int k = 0; k < 60; k++) mi.Invoke(null, null); m_out.WriteLine(m + " ms=" + sw.ElapsedMilliseconds);
			}
			foreach (string m in new[] { "Update", "LateUpdate", "FixedUpdate" })
			{
				System.Reflection.MethodInfo mi = pl.GetMethod("CallOnAll", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
				sw.Restart(); for (int k = 0; k < 60; k++) mi.Invoke(null, new object[] { m }); m_out.WriteLine("CallOnAll " + m + " ms=" + sw.ElapsedMilliseconds);
			}
			{
				System.Reflection.MethodInfo mi = pl.GetMethod("ResumeCoroutines", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
				sw.Restart(); for (int k = 0; k < 60; k++) mi.Invoke(null, new object[] { false }); m_out.WriteLine("coroutines ms=" + sw.ElapsedMilliseconds);
			}
			foreach (var kv in times) if (kv.Value > 10000) m_out.WriteLine("slow " + kv.Key + " " + kv.Value / 10000 + "ms/10");
			game.Run("key PlaceCake", "mouse 10 3", "clickworld 10 3", "frames 5");
			m_out.WriteLine(State());
			game.Run("click BuildingButton2", "mouse 3.5 4.5", "clickworld 3.5 4.5", "frames 2");
			m_out.WriteLine(State());
			game.Run("click BuildingButton2", "mouse 6.5 1.5", "clickworld 6.5 1.5", "frames 2");
			m_out.WriteLine(State());
			game.Run("click m_readyDefendButton", "frames 2");
			m_out.WriteLine(State());
			for (int i = 0; i < 6; i++)
			{
				game.Run("frames 60");
				m_out.WriteLine(State());
			}
			game.Run("click m_readyDefendButton", "frames 2");
			for (int i = 0; i < 6; i++)
			{
				game.Run("frames 60");
				m_out.WriteLine(State());
			}
		}
	}
}
