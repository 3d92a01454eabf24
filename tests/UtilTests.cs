/*
 * Checks Util's encryption under the save-signing key: it round-trips text in 32-byte blocks with
 * 32-byte IVs and gives the same output for a fixed IV. It also checks that the signed save
 * checksum follows gold, unit upgrades and level name while keeping the IV stored on the save.
 * xUnit builds a new instance for each test, so the reset runs before every test.
 */
using System;
using ProtoClasses;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in the same xUnit collection run one at a time, not in parallel.
/// </summary>
[Collection("Engine")]
public class UtilTests
{
	public UtilTests()
	{
		PlayerLoop.Reset();
	}

	[Fact]
	public void EncryptionRoundTripsWithTheGameKeyIn256BitBlocks()
	{
		string key = GameConstants.C_SAVE_SIGN_BASE_64_KEY;
		string iv;
		// The test expects this text to fit in one 32-byte block, so its cipher text is one block
		// long.
		string text = "ScoreSubmit é 1234";

		string encrypted = Util.Encrypt(text, key, out iv);
		Assert.Equal(32, Convert.FromBase64String(iv).Length);
		Assert.Equal(32, Convert.FromBase64String(encrypted).Length);
		Assert.Equal(text, Util.Decrypt(encrypted, key, iv));

		// the same IV gives the same cipher text (leaderboard submissions rely on it); another IV does not
		Assert.Equal(encrypted, Util.EncryptWithExistingIV(text, key, iv));
		string otherIV;
		Assert.NotEqual(encrypted, Util.Encrypt(text, key, out otherIV));
		Assert.NotEqual(iv, otherIV);

		// a text of a whole block gets a whole block of padding
		string block = new string('x', 32);
		string encryptedBlock = Util.EncryptWithExistingIV(block, key, iv);
		// 32 bytes of text plus a full 32-byte padding block make 64 bytes.
		Assert.Equal(64, Convert.FromBase64String(encryptedBlock).Length);
		Assert.Equal(block, Util.Decrypt(encryptedBlock, key, iv));
		Assert.Equal("", Util.Decrypt(Util.EncryptWithExistingIV("", key, iv), key, iv));
	}

	[Fact]
	public void SignedSaveChecksumChangesWithTheSaveAndKeepsItsIV()
	{
		GameSystem gameSystem = GameObjects.CreateGameSystem();
		SaveGameProto save = new SaveGameProto();
		save.m_levelName = "Level1";
		GameStateProto state = new GameStateProto();
		state.m_gold = 100;
		SavedUnitDataProto unit = new SavedUnitDataProto();
		unit.m_unitID = "Tower";
		unit.m_unitHP = 5;
		state.m_units.Add(unit);
		save.m_gameStates.Add(state);

		string signed = gameSystem.GetSignedSaveChecksum(save);
		// The first signing leaves an IV on the save, and later calls reuse it, so repeated
		// signing matches.
		string iv = save.m_signingIV;
		Assert.False(string.IsNullOrEmpty(iv));
		Assert.Equal(signed, gameSystem.GetSignedSaveChecksum(save));
		Assert.Equal(iv, save.m_signingIV);
		// what is signed is an MD5 in base 64
		Assert.Equal(16, Convert.FromBase64String(Util.Decrypt(signed, GameConstants.C_SAVE_SIGN_BASE_64_KEY, iv)).Length);

		// Each edit is undone before the next, so each inequality tests one field.
		state.m_gold = 101;
		Assert.NotEqual(signed, gameSystem.GetSignedSaveChecksum(save));
		state.m_gold = 100;
		unit.m_unitUpgrades.Add("Damage1");
		Assert.NotEqual(signed, gameSystem.GetSignedSaveChecksum(save));
		unit.m_unitUpgrades.Clear();
		save.m_levelName = "Level2";
		Assert.NotEqual(signed, gameSystem.GetSignedSaveChecksum(save));
		save.m_levelName = "Level1";
		Assert.Equal(signed, gameSystem.GetSignedSaveChecksum(save));
	}
}
