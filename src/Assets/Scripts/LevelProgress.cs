/*
 * Holds one level's results (victory level, cake max and end HP, spice collected) and copies these
 * four fields into a LevelProgressProto.
 */
using System;
using UnityEngine;
using ProtoClasses;

[System.Serializable]
public class LevelProgress
{
	public int m_victoryLevel;
    public int m_cakeMaxHP;
    public int m_cakeEndHP;
	public int m_spiceCollected;

	public LevelProgress() {
	}

	public LevelProgressProto ConvertToProto()
	{
		return new LevelProgressProto
		{
			m_victoryLevel = this.m_victoryLevel,
			m_cakeMaxHP = this.m_cakeMaxHP,
            m_cakeEndHP = this.m_cakeEndHP,
            m_spiceCollected = this.m_spiceCollected
        };
	}
}
